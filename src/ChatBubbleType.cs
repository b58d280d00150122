/*
 * Chat bubble kinds; FRIEND and ANSWER alias NPC and PLAYER, so they compare equal.
 */
using TMPro;
using UnityEngine;

public enum ChatBubbleType { NPC, PLAYER, PENDING, FRIEND = NPC, ANSWER = PLAYER }
