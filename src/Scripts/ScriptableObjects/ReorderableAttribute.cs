/*
 * Field marker whose constructor takes three settings and stores none of them.
 */
using System;

namespace SubjectNerd.Utilities
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableAttribute : Attribute
    {
        public ReorderableAttribute(string elementHeader, bool isSingleLine, bool headerZeroIndex)
        {
        }
    }
}
