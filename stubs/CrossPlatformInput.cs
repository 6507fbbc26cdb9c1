// Stands in for Standard Assets' CrossPlatformInputManager: virtual axes registered by name;
// GetAxis gives the registered axis' value, 0 if none.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        public class VirtualAxis
        {
            float value;
            public string name { get; }
            public VirtualAxis(string name) { this.name = name; }
            public void Update(float value) { this.value = value; }
            public float GetValue { get { return value; } }
            public void Remove() { UnRegisterVirtualAxis(name); }
        }

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name)) Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
            else axes.Add(axis.name, axis);
        }
        public static void UnRegisterVirtualAxis(string name) { axes.Remove(name); }
        public static float GetAxis(string name) { return axes.TryGetValue(name, out VirtualAxis a) ? a.GetValue : 0f; }
    }
}
