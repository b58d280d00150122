/*
 * Loads every English encounter JSON asset from Resources and turns each into a Question with
 * requirements and feed items. LoadQuestions files each question into its encounter's slot, both
 * numbered from 1 in the JSON, so the Encounters list and each Questions list must already exist
 * with enough entries. It then queues the first variant of question 1 on every encounter that has
 * one. Type strings are read by capitalising their first letter and parsing them as enum names, so
 * an unknown type makes Enum.Parse throw.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class QuestionParser
{
    public static void LoadQuestions(List<Encounter> Encounters)
    {
        TextAsset[] jsonFiles = Resources.LoadAll<TextAsset>("Encounters/en_us");

        foreach (TextAsset asset in jsonFiles)
        {
            if (asset.name.Contains("question"))
            {
                Question question = LoadQuestion(asset.text);
                // For example, character 2, question 3 goes into Encounters[1].Questions[2].
                Encounters[question.Character - 1].Questions[question.Index - 1].Add(question);
            }

            
            if (asset.name.Contains("ending"))
            {
                
                Question question = LoadQuestion(asset.text);
                Encounters[question.Character - 1].Questions[question.Index - 1].Add(question);
            }
            
        }

        for (int i = 0; i < Encounters.Count; i++)
        {
            if (Encounters[i].Questions[0].Count > 0)
            {
                // Only the first variant is queued, and question 1's requirements are not checked.
                Encounters[i].AddToCurrentFeed(new Feed(Encounters[i].Questions[0][0].Feed, new List<FeedItem>()));
            }
        }
    }

    static Question LoadQuestion(string asset)
    {
        List< Requirement> Requirements = new List< Requirement>();
        List<FeedItem> Feed = new List<FeedItem>();

        // The JSON is an array whose first element is an array, and that array's first element is
        // the question object.
        JArray root = JArray.Parse(asset);
        JArray questionArray = root[0].Value<JArray>();
        JObject questionObject = questionArray[0].Value<JObject>();
        JArray requirements = questionObject["requirements"].Value<JArray>();

        if (requirements.Count > 0)
        {
            for (int i = 0; i < requirements.Count; i++)
            {
                JObject thisReq = requirements[i].Value<JObject>();

                string typeVal = thisReq["type"].Value<string>();
                // For example, query becomes Query before parsing.
                typeVal = char.ToUpper(typeVal[0]) + typeVal.Substring(1);
                RequirementType Type = (RequirementType)Enum.Parse(typeof(RequirementType), typeVal);

                if (Type == RequirementType.Query)
                {
                    Requirement requirement = new Requirement(
                        Type, 
                        (int)thisReq["question"], 
                        (int)thisReq["alternative"]
                    );
                    Requirements.Add(requirement);
                }

                else if (Type == RequirementType.Points)
                {
                    int endingNr;
                    string endingName = thisReq["ending"].Value<string>();
                    // The ending number is the last character of its name, so end3 gives 3.
                    // TryParse leaves 0 when that character is not a digit.
                    Int32.TryParse((endingName[endingName.Length - 1]).ToString(), out endingNr);
                    Requirement requirement = new Requirement(
                        Type, 
                        endingNr
                    );
                    Requirements.Add(requirement);
                }
            }
        }

        // The question and character values are the 1-based numbers LoadQuestions uses to file the
        // result.
        int Index = questionObject["question"].Value<int>();
        int Character = questionObject["character"].Value<int>();

        JArray feed = questionObject["feed"].Value<JArray>();
        // Feed entries keep their JSON order, which Feed.Next follows.
        for (int i = 0; i < feed.Count; i++)
        {
            FeedItem feedItem = new FeedItem();
            feedItem.Alternatives = new List<Alternative>();
            feedItem.Responses = new List<List<FeedItem>>();
            string typeName = feed[i]["type"].Value<string>();
            typeName = char.ToUpper(typeName[0]) + typeName.Substring(1);
            FeedItemType type = (FeedItemType)Enum.Parse(typeof(FeedItemType), typeName);

            // Each branch copies only the fields its type uses, and the rest keep their defaults.
            if (type == FeedItemType.Wait || type == FeedItemType.Typing)
            {
                feedItem.WaitTimeInSeconds = feed[i]["value"].Value<float>();
                feedItem.Type = type;
            }
            else if (type == FeedItemType.Message)
            {
                feedItem.Content = feed[i]["value"].Value<string>();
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
                // The important flag counts only when it is present as the string true.
                feedItem.Important = feed[i]["important"] == null ? false : feed[i]["important"].Value<string>() == "true";
                JArray alternatives = feed[i]["choices"].Value<JArray>();

                for (int j = 0; j < alternatives.Count; j++)
                {
                    Alternative thisAlternative = new Alternative();
                    // Alternatives are numbered from 1 in choice order. These numbers are stored
                    // in AnswerIndexes and checked by Query requirements.
                    thisAlternative.Index = j + 1;
                    thisAlternative.Content = alternatives[j]["value"].Value<string>();
                    JObject pointsObject = alternatives[j]["points"].Value<JObject>();
                    float[] Points = new float[pointsObject.Count];
                    // Points are read by the keys end1 to endN, where N is the property count. For
                    // example, {end1: 2, end2: 0} gives [2, 0], with index 0 for ending 1.
                    for (int ii = 0; ii < pointsObject.Count; ii++)
                    {
                        Points[ii] = pointsObject["end" + (ii + 1)].Value<float>();
                    }
                    thisAlternative.Points = Points;
                    feedItem.Alternatives.Add(thisAlternative);
                }
                // An alternatives entry is stored as Input, the type ConversationTestScene shows
                // buttons for.
                feedItem.Type = FeedItemType.Input;
            }
            else if (type == FeedItemType.Responses)
            {
                JArray responses = feed[i]["responses"].Value<JArray>();

                for (int j = 0; j < responses.Count; j++)
                {
                    // Each response list matches the alternative at the same position, used by
                    // ChooseResponse.
                    JArray thisResponseArray = responses[j]["response"].Value<JArray>();
                    List<FeedItem> thisResponse = new List<FeedItem>();

                    // Response items are parsed like top-level ones, but only wait, typing,
                    // message and ending are handled. An item of any other type is still added
                    // with its defaults.
                    for (int jj = 0; jj < thisResponseArray.Count; jj++)
                    {
                        FeedItem thisResponseFeedItem = new FeedItem();
                        string responseTypeName = thisResponseArray[jj]["type"].Value<string>();
                        responseTypeName = char.ToUpper(responseTypeName[0]) + responseTypeName.Substring(1);
                        FeedItemType responseType = (FeedItemType)Enum.Parse(typeof(FeedItemType), responseTypeName);

                        if (responseType == FeedItemType.Wait || responseType == FeedItemType.Typing)
                        {
                            thisResponseFeedItem.WaitTimeInSeconds = thisResponseArray[jj]["value"].Value<float>();
                            thisResponseFeedItem.Type = responseType;
                        }
                        else if (responseType == FeedItemType.Message)
                        {
                            thisResponseFeedItem.Content = thisResponseArray[jj]["value"].Value<string>();
                            thisResponseFeedItem.TheirMessage = thisResponseArray[jj]["person"].Value<string>() == "left";
                            thisResponseFeedItem.Type = responseType;
                        }
                        else if (responseType == FeedItemType.Ending)
                        {
                            thisResponseFeedItem.Content = thisResponseArray[jj]["value"].Value<string>();
                            thisResponseFeedItem.Type = responseType;
                        }
                        thisResponse.Add(thisResponseFeedItem);
                    }
                    feedItem.Responses.Add(thisResponse);
                    feedItem.Type = type;
                }
            }
            else
            {
                // The item is still added to the feed after the warning.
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
