using System;
using System.Collections.Generic;
using System.Drawing;
using Resources;

namespace Dashboard
{
    internal static class ServiceCatalog
    {
        private static readonly MenuItem[] Catalog = new MenuItem[]
        {
            new MenuItem(StringTable.GetCachedString34(), StringTable.GetCachedString34(), Color.FromArgb(85, 78, 255), "settings.png"),
            new MenuItem(StringTable.GetCachedString32(), StringTable.GetCachedString32(), Color.FromArgb(52, 211, 108), "sound.png"),
            new MenuItem(StringTable.GetCachedString45(), StringTable.GetCachedString45(), Color.FromArgb(0, 122, 255), "web.png", "https://web.zenrenia.example/"),
            new MenuItem(StringTable.GetCachedString49(), StringTable.GetCachedString49(), Color.FromArgb(255, 149, 0), "dashboards.png", "https://dashboards.zenrenia.example/"),
            new MenuItem(StringTable.GetCachedString54(), StringTable.GetCachedString54(), Color.FromArgb(255, 59, 48), "status.png", "https://status.zenrenia.example/"),
            new MenuItem(StringTable.GetCachedString57(), StringTable.GetCachedString57(), Color.FromArgb(175, 82, 222), "community.png", "https://community.zenrenia.example/"),
            new MenuItem(StringTable.GetCachedString60(), StringTable.GetCachedString60(), Color.FromArgb(48, 176, 199), "routes.png", "https://routes.zenrenia.example/")
        };

        // The pinned ids of the settings file first, in their saved order, then the rest in catalog order.
        public static List<MenuItem> BuildDisplayList()
        {
            List<MenuItem> items = new List<MenuItem>();
            foreach (string id in SettingsStore.Load().Pinned)
                foreach (MenuItem item in Catalog)
                    if (string.Equals(item.Id, id, StringComparison.OrdinalIgnoreCase) && !items.Contains(item))
                        items.Add(item);
            foreach (MenuItem item in Catalog)
                if (!items.Contains(item))
                    items.Add(item);
            return items;
        }
    }
}
