/*
 * Computes the value on each read by calling ValueFunc; assigning Value directly throws.
 */
using System;

namespace ExcelLib.Core
{
    public class DynamicField : Field
    {
        public override object Value
        {
            get => ValueFunc();
            set => throw new ArgumentException("Cannot set value of DynamicField. Use ValueFunc instead.");
        }

        public Func<object> ValueFunc { get; set; }
    }
}
