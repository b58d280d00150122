/*
 * Adds up four running scores for one conversation, one per ending, and saves them with ES2 under
 * the Conversation's Id. The highest score picks the ending.
 */
using System;
using System.Linq;
using UnityEngine;

public class ConversationScore : MonoBehaviour
{
    private float[] totalScore = new float[4];
    Conversation conversation;

    private void Start()
    {
        conversation = GetComponent<Conversation>();
        if (ES2.Exists("character_ " + conversation.Id + "_totalScore.txt?tag=floatArray"))
            totalScore = ES2.LoadArray<float>("character_ " + conversation.Id + "_totalScore.txt?tag=floatArray");
    }

    // Score based on ending grade
    public void ReportScore(float[] score)
    {
        // score must have at least four entries.
        for (int i = 0; i < totalScore.Length; i++)
        {
            totalScore[i] += score[i];
        }

        ES2.Save(totalScore, "character_ " + conversation.Id + "_totalScore.txt?tag=floatArray");
    }

    public float[] GetScore()
    {
        return totalScore;
    }

    /// <summary>
    /// Ties go to the lowest index, e.g. {2,5,5,1} → 1.
    /// </summary>
    public int GetEndingIndex()
    {
        return System.Array.IndexOf(totalScore, totalScore.OrderByDescending(s => s).First());
    }

    public void ResetScore()
    {
        for (int i = 0; i < totalScore.Length; i++)
        {
            totalScore[i] = 0f;
        }

        ES2.Save(totalScore, "character_ " + conversation.Id + "_totalScore.txt?tag=floatArray");
    }
}
