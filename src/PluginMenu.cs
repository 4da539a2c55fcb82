using System.Collections.Generic;
using Resto.Front.Api.DalneNix.Resources;

namespace Resto.Front.Api.DalneNix
{
    internal class PluginMenu
    {
        public int Id { get; }
        public string Name { get; }

        public PluginMenu(int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Builds a new list on each access; the ids in PluginMenuId tell the two order screen menu
        /// entries apart.
        /// </summary>
        public static List<PluginMenu> PluginOrderScreenMenu => new List<PluginMenu>
        {
            new PluginMenu(PluginMenuId.LoyaltyPrograms, Language.PluginMenu_GuestCheckIn),
            new PluginMenu(PluginMenuId.VouchersPrograms, Language.PluginMenu_VouchersAction)
        };
    }
}

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Ids of the order screen menu entries in PluginMenu.PluginOrderScreenMenu.
    /// </summary>
    internal static class PluginMenuId
    {
        public const int LoyaltyPrograms = 10001;
        public const int VouchersPrograms = 10002;
    }
}
