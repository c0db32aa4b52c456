/*
 * Exposes the company and sub-company choices as settable lists of ComboValue, the item type that
 * ComboBoxHelper.SetSelectedItem searches.
 */
namespace Pelrovio.Core.Interfaces
{
    using System.Collections.Generic;

    using Pelrovio.Core.Database;

    public interface ICompanyProvider
    {
        List<ComboValue> Companies { get; set; }

        List<ComboValue> SubCompanies { get; set; }
    }
}
