/*
 * Feed entry kinds; Message shares Text's value, so a switch cannot list both.
 */
using UnityEngine;

public enum FeedItemType { Text, Typing, Wait, Input, Responses, Alternatives, Ending, Message = Text }
