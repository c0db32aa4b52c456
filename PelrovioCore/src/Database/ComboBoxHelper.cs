/*
 * Extension that selects the first ComboBox item whose ComboValue.Value equals the given value;
 * items of other types are skipped, and when nothing matches the current selection is left as it
 * was.
 */
namespace Pelrovio.Core.Database
{
    using System.Windows.Forms;

    public static class ComboBoxHelper
    {
        public static void SetSelectedItem(this ComboBox combo, int value)
        {
            foreach (var comboValue in combo.Items)
            {
                var ci = comboValue as ComboValue;
                if (ci != null && ci.Value == value)
                {
                    combo.SelectedItem = comboValue;
                    return;
                }
            }
        }
    }
}
