using System;

namespace ElveTec.Serialization
{
    /// <summary>
    /// Marks a class whose CESSName fields are written as the element's children.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CESSSerializableAttribute : Attribute
    {
    }

    /// <summary>
    /// Names the root element of a CESSBase document.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CESSBaseNameAttribute : Attribute
    {
        private string _Name;

        public string Name
        {
            get { return _Name; }
        }

        public CESSBaseNameAttribute(string Name)
        {
            _Name = Name;
        }
    }

    /// <summary>
    /// Names the element that a field is written to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CESSNameAttribute : Attribute
    {
        private string _Name;

        public string Name
        {
            get { return _Name; }
        }

        public CESSNameAttribute(string Name)
        {
            _Name = Name;
        }
    }

    /// <summary>
    /// Gives the fixed number of items of an array field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CESSArraySizeAttribute : Attribute
    {
        private int _Size;

        public int Size
        {
            get { return _Size; }
        }

        public CESSArraySizeAttribute(int Size)
        {
            _Size = Size;
        }
    }
}
