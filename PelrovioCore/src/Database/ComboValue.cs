/*
 * An integer value with display text and an optional tag; ToString returns Text, which is what a
 * ComboBox shows for the item.
 */
namespace Pelrovio.Core.Database
{
    using System;

    [Serializable]
    public class ComboValue
    {
        public int Value;

        public object Tag { get; set; }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
