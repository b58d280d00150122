// Stand-in for the soft mask core (SoftMasking): the SoftMask component, which counts how often it
// is marked dirty, and the material replacer types; nothing is masked or drawn.
using System;
using UnityEngine;

namespace SoftMasking
{
    public class SoftMask : UnityEngine.EventSystems.UIBehaviour {
        public int dirtyCount { get; private set; }
        public void SetDirty() { dirtyCount++; }
    }

    public interface IMaterialReplacer {
        int order { get; }
        Material Replace(Material material);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class GlobalMaterialReplacerAttribute : Attribute { }
}
