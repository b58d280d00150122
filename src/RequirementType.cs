/*
 * Requirement kinds; Query is an alias with Answer's underlying value, not a third kind.
 */
using UnityEngine;

public enum RequirementType { Answer, Points, Query = Answer } 
