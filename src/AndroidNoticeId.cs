/*
 * Pairs a notice category with an integer id to identify one Android notice.
 */
using UnityEngine;

public struct AndroidNoticeId {
    public NoticeType type;
    public int id;
}
