using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds every encounter's question groups from the JSON text assets in Resources.
/// </summary>
public static class QuestionParser
{
    public static void LoadQuestions(List<Encounter> Encounters)
    {
        // Files are sorted only by name: anything containing question or ending is parsed the same
        // way.
        TextAsset[] jsonFiles = Resources.LoadAll<TextAsset>("Encounters/en_us");

        foreach (TextAsset asset in jsonFiles)
        {
            if (asset.name.Contains("question"))
            {
                Question question = new Question();
                question = LoadQuestion(asset.text);
                // Encounters and their Questions groups must already exist for the character and
                // question numbers in the file, or indexing throws.
                Encounters[question.Character - 1].Questions[question.Index - 1].Add(question);
            }

            
            if (asset.name.Contains("ending"))
            {
                
                Question question = new Question();
                question = LoadQuestion(asset.text);
                Encounters[question.Character - 1].Questions[question.Index - 1].Add(question);
            }
            
        }

        // Seeds each encounter's feed with the first question loaded for question number 1, if
        // any.
        for (int i = 0; i < Encounters.Count; i++)
        {
            if (Encounters[i].Questions[0].Count > 0)
            {
                Encounters[i].AddToCurrentFeed(new Feed(Encounters[i].Questions[0][0].Feed, new List<FeedItem>()));
            }
        }
    }

    static Question LoadQuestion(string asset)
    {
        List< Requirement> Requirements = new List< Requirement>();
        List<FeedItem> Feed = new List<FeedItem>();

        // Expects an outer array whose first element is an array whose first object describes the
        // question.
        JArray fetching0 = JArray.Parse(asset);
        JArray requirementArrayJAR = fetching0[0].Value<JArray>();
        JObject thisQ = requirementArrayJAR[0].Value<JObject>();
        JArray requirements = thisQ["requirements"].Value<JArray>();

        if (requirements.Count > 0)
        {
            for (int i = 0; i < requirements.Count; i++)
            {
                JObject thisReq = requirements[i].Value<JObject>();

                string typeVal = thisReq["type"].Value<string>();
                // JSON type names are lower-case; the first letter is raised to match the enum
                // names, so an empty type string throws.
                typeVal = char.ToUpper(typeVal[0]) + typeVal.Substring(1);
                RequirementType Type = (RequirementType)Enum.Parse(typeof(RequirementType), typeVal);

                if (Type == RequirementType.Query)
                {
                    Requirement temp_req = new Requirement(
                        Type, 
                        (int)thisReq["question"], 
                        (int)thisReq["alternative"]
                    );
                    Requirements.Add(temp_req);
                }

                else if (Type == RequirementType.Points)
                {
                    int endingNr;
                    string tempString = thisReq["ending"].Value<string>();
                    // Only the last character of the ending string is used, so ending names past 9
                    // are read wrongly; a non-digit gives 0.
                    Int32.TryParse((tempString[tempString.Length - 1]).ToString(), out endingNr);
                    Requirement temp_req = new Requirement(
                        Type, 
                        endingNr
                    );
                    Requirements.Add(temp_req);
                }
            }
        }

        int Index = thisQ["question"].Value<int>();
        int Character = thisQ["character"].Value<int>();

        JArray feed = thisQ["feed"].Value<JArray>();
        for (int i = 0; i < feed.Count; i++)
        {
            FeedItem feedItem = new FeedItem();
            feedItem.Alternatives = new List<Alternative>();
            feedItem.Responses = new List<List<FeedItem>>();
            string txt = feed[i]["type"].Value<string>();
            txt = char.ToUpper(txt[0]) + txt.Substring(1);
            FeedItemType type = (FeedItemType)Enum.Parse(typeof(FeedItemType), txt);

            // Wait and Typing both read value as seconds.
            if (type == FeedItemType.Wait || type == FeedItemType.Typing)
            {
                feedItem.WaitTimeInSeconds = feed[i]["value"].Value<float>();
                feedItem.Type = type;
            }
            else if (type == FeedItemType.Message)
            {
                feedItem.Content = feed[i]["value"].Value<string>();
                // A person of left marks the other character's message; anything else counts as
                // the player's.
                feedItem.TheirMessage = feed[i]["person"].Value<string>() == "left";
                feedItem.Type = type;
            }
            else if (type == FeedItemType.Ending)
            {
                feedItem.Content = feed[i]["value"].Value<string>();
                feedItem.Type = type;
            }
            else if (type == FeedItemType.Alternatives)
            {
                feedItem.Important = feed[i]["important"] == null ? false : feed[i]["important"].Value<string>() == "true";
                JArray alternatives = feed[i]["choices"].Value<JArray>();

                for (int j = 0; j < alternatives.Count; j++)
                {
                    Alternative thisAlternative = new Alternative();
                    // Alternative indexes are 1-based in file order, matching the keys stored in
                    // AnswerIndexes.
                    thisAlternative.Index = j + 1;
                    thisAlternative.Content = alternatives[j]["value"].Value<string>();
                    JObject tText = alternatives[j]["points"].Value<JObject>();
                    // Points are read from keys end1, end2 and so on; every key in points must
                    // follow that pattern, or the lookup fails.
                    float[] Points = new float[tText.Count];
                    for (int ii = 0; ii < tText.Count; ii++)
                    {
                        Points[ii] = tText["end" + (ii + 1)].Value<float>();
                    }
                    thisAlternative.Points = Points;
                    feedItem.Alternatives.Add(thisAlternative);
                }
                // Alternatives items are stored as Input, the type the scene turns into answer
                // buttons.
                feedItem.Type = FeedItemType.Input;
            }
            else if (type == FeedItemType.Responses)
            {
                JArray responses = feed[i]["responses"].Value<JArray>();

                for (int j = 0; j < responses.Count; j++)
                {
                    // Each response list matches the alternative at the same position, used by
                    // ChooseRespons.
                    JArray thisresponseArray = responses[j]["response"].Value<JArray>();
                    List<FeedItem> thisResponse = new List<FeedItem>();

                    for (int jj = 0; jj < thisresponseArray.Count; jj++)
                    {
                        FeedItem thisResponseFeedItem = new FeedItem();
                        string langType = thisresponseArray[jj]["type"].Value<string>();
                        langType = char.ToUpper(langType[0]) + langType.Substring(1);
                        FeedItemType temp_type = (FeedItemType)Enum.Parse(typeof(FeedItemType), langType);

                        if (temp_type == FeedItemType.Wait || temp_type == FeedItemType.Typing)
                        {
                            thisResponseFeedItem.WaitTimeInSeconds = thisresponseArray[jj]["value"].Value<float>();
                            thisResponseFeedItem.Type = temp_type;
                        }
                        else if (temp_type == FeedItemType.Message)
                        {
                            thisResponseFeedItem.Content = thisresponseArray[jj]["value"].Value<string>();
                            thisResponseFeedItem.TheirMessage = thisresponseArray[jj]["person"].Value<string>() == "left";
                            thisResponseFeedItem.Type = temp_type;
                        }
                        else if (temp_type == FeedItemType.Ending)
                        {
                            thisResponseFeedItem.Content = thisresponseArray[jj]["value"].Value<string>();
                            thisResponseFeedItem.Type = temp_type;
                        }
                        thisResponse.Add(thisResponseFeedItem);
                    }
                    feedItem.Responses.Add(thisResponse);
                    // An empty responses array leaves Type at its default.
                    feedItem.Type = type;
                }
            }
            else
            {
                // Unknown names fail in Enum.Parse first; this branch catches enum values without
                // parsing rules here.
                Debug.LogWarning("Bad FeedItemType: " + type + "!");
            }

            Feed.Add(feedItem);
        }

        return new Question(Requirements, Feed) {
            Index = Index,
            Character = Character
        };
    }
}
