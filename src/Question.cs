using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Index and Character are 1-based values read from the question file.
/// </summary>
public class Question
{
    public List< Requirement> Requirements;
    public List<FeedItem> Feed;
    public int Index, Character;

    public Question(List< Requirement> Requirements, List<FeedItem> Feed)
    {
        this.Requirements = Requirements;
        this.Feed = Feed;
    }

    /// <summary>
    /// Used by the parser before its fields are filled.
    /// </summary>
    public Question() {}
}
