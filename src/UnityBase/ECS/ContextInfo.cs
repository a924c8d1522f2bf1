/*
 * Holds a context's name with an array of component names and an array of component types, stored
 * as passed with no copy or length check.
 */
using System;

namespace UnityBase.ECS
{
    public class ContextInfo
    {
        public readonly string name;
        public readonly string[] componentNames;
        public readonly Type[] componentTypes;

        public ContextInfo(string name, string[] componentNames, Type[] componentTypes)
        {
            this.name = name;
            this.componentNames = componentNames;
            this.componentTypes = componentTypes;
        }
    }
}
