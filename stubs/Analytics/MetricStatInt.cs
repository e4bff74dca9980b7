// Stands in for the analytics service's counted statistic: sums a value and writes it into an event's parameters.
using System.Collections.Generic;

public class MetricStatInt
{
    private readonly string m_Name;
    private int m_Value;

    public MetricStatInt(string pName)
    {
        m_Name = pName;
    }

    public void Increment(int pAmount)
    {
        m_Value += pAmount;
    }

    public void Metric(Dictionary<string, string> pMetrics)
    {
        pMetrics[m_Name] = m_Value.ToString();
    }
}
