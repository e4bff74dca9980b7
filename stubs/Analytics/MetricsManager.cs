// Stands in for the analytics service: records every logged event in memory and sends nothing.
using System.Collections.Generic;

public static class MetricsManager
{
    public class LoggedEvent
    {
        public string Name;
        public Dictionary<string, string> Parameters;
        public bool Session;
        public bool Important;
        public bool Immediate;
    }

    public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();

    public static void LogEvent(string eventName, bool session = true, bool immediate = false)
    {
        Record(eventName, null, session, false, immediate);
    }

    public static void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool session = true, bool isImportant = true)
    {
        Record(eventName, parameters, session, isImportant, false);
    }

    public static void LogGoogleEvent(string category, string action, string label, long value)
    {
        Record(category, new Dictionary<string, string> { { action, label }, { "Value", value.ToString() } }, true, false, false);
    }

    public static void LogStorePurchase(string productId, string currencyCode, double price)
    {
        Record("Store Purchase", new Dictionary<string, string> { { "Product", productId }, { "Currency", currencyCode }, { "Price", price.ToString(System.Globalization.CultureInfo.InvariantCulture) } }, true, true, false);
    }

    public static void LogLocationOfPurchase(bool realMoney, string itemName, string location)
    {
        Record("Purchase Location", new Dictionary<string, string> { { "Item", itemName }, { "Location", location }, { "Real Money", realMoney.ToString() } }, true, false, false);
    }

    private static void Record(string pName, Dictionary<string, string> pParameters, bool pSession, bool pImportant, bool pImmediate)
    {
        Events.Add(new LoggedEvent
        {
            Name = pName,
            Parameters = pParameters != null ? new Dictionary<string, string>(pParameters) : new Dictionary<string, string>(),
            Session = pSession,
            Important = pImportant,
            Immediate = pImmediate
        });
    }
}
