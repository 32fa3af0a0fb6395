/*
 * Marks a class with a single string value, readable through the remoteGld field.
 */
using System;

namespace ObroVik
{ 
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RemoteGldAttribute : Attribute
    {
        public readonly string remoteGld;

        public RemoteGldAttribute(string value)
        {
            remoteGld = value;
        }
    }
}
