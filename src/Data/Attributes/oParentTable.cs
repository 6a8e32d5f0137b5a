/*
 * Attribute that holds one Type, set in its constructor and read back through Value.
 */
using System;

namespace AlsaTix.Data.Attributes
{
    
    public sealed class oParentTable : Attribute
    {

        public oParentTable(Type Value)
        {
            _Value = Value;
        }

        private Type _Value;
        public Type Value { get { return _Value; } }
        
    }

}
