/*
 * SetWord stops any reveal still running and starts a coroutine. The coroutine rewrites the label
 * with one more letter each step, waits pLetterDelay between letters, and then runs the callback.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Spells the daily word out one letter after another, the collected letters highlighted; the
/// callback runs once the whole word shows.
/// </summary>
public class DailyWordDisplay : MonoBehaviour
{
    [SerializeField]
    private UILabel m_Label;
    [SerializeField]
    private string m_CollectedColour = "FAB600";

    public void SetWord(string pWord, int pProgress, float pLetterDelay, Action pOnComplete)
    {
        StopAllCoroutines();
        StartCoroutine(Reveal(pWord ?? string.Empty, pProgress, pLetterDelay, pOnComplete));
    }

    private IEnumerator Reveal(string pWord, int pProgress, float pLetterDelay, Action pOnComplete)
    {
        // Runs from 0 to Length inclusive, so the label starts empty and ends with the whole word.
        // An empty word or a delay of 0 or less finishes within the same frame.
        for (int lShown = 0; lShown <= pWord.Length; ++lShown)
        {
            if (m_Label != null)
            {
                m_Label.text = Format(pWord, pProgress, lShown);
            }
            if (lShown < pWord.Length && pLetterDelay > 0.0f)
            {
                yield return new WaitForSeconds(pLetterDelay);
            }
        }

        if (pOnComplete != null)
        {
            pOnComplete();
        }
    }

    private string Format(string pWord, int pProgress, int pShown)
    {
        StringBuilder lText = new StringBuilder();
        for (int i = 0; i < pShown; ++i)
        {
            // For "ABC" with progress 1 and two letters shown, the text is "[FAB600]A[-] B ".
            if (i < pProgress)
            {
                lText.Append("[").Append(m_CollectedColour).Append("]").Append(pWord[i]).Append("[-] ");
            }
            else
            {
                lText.Append(pWord[i]).Append(' ');
            }
        }
        return lText.ToString();
    }
}
