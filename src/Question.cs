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
    /// Used when a saved state is read back.
    /// </summary>
    public Question() {}
}
