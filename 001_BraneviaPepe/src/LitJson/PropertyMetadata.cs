/*
 * Reflection record for one member: its MemberInfo, its type, and a field-or-property flag.
 */
using System;
using System.Reflection;

namespace LitJson
{
    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        public bool IsField;
        public Type Type;
    }
}
