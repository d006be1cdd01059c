/*
 * Selectable address entry: identity, icon and display text, a read-only checked state changed
 * through separate check and uncheck commands, settable added and group flags, and access to the
 * underlying address.
 */
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces
{
    public interface IAddressViewModel
    {
        byte[] Icon { get; }

        string DisplayName { get; }

        string Id { get; }

        string Name { get; }

        bool Checked { get; }

        ICommand CheckedCommand { get; }

        ICommand UnCheckedCommand { get; }

        bool HasBeenAdded { get; set; }

        IAddress GetAddress();

        bool HasGroup { get; set; }
    }
}
