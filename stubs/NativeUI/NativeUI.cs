// Replacement for NativeUI, the menu library of GTA V script mods: menus kept in a pool; each
// visible menu is drawn through the host (title, subtitle, items, the selected one marked) and
// driven by the Frontend controls: up and down move the selection, accept selects, cancel hides.
using System.Collections.Generic;
using System.Drawing;
using GTA;

namespace NativeUI
{
    public delegate void ItemSelectEvent(UIMenu sender, UIMenuItem selectedItem, int index);

    public class MenuPool
    {
        readonly List<UIMenu> menus = new List<UIMenu>();

        public void Add(UIMenu menu)
        {
            menus.Add(menu);
        }

        public void ProcessMenus()
        {
            foreach (UIMenu menu in menus)
            {
                if (menu.Visible)
                {
                    menu.Process();
                }
            }
        }
    }

    public class UIMenu
    {
        readonly string title;
        readonly string subtitle;
        readonly List<UIMenuItem> items = new List<UIMenuItem>();
        int selected;

        public UIMenu(string title, string subtitle)
        {
            this.title = title;
            this.subtitle = subtitle;
        }

        public event ItemSelectEvent OnItemSelect;

        public bool Visible { get; set; }

        public void AddItem(UIMenuItem item)
        {
            items.Add(item);
        }

        internal void Process()
        {
            if (Game.IsControlJustPressed(0, Control.FrontendCancel))
            {
                Visible = false;
                return;
            }
            if (Game.IsControlJustPressed(0, Control.FrontendUp))
            {
                selected = (selected + items.Count - 1) % items.Count;
            }
            if (Game.IsControlJustPressed(0, Control.FrontendDown))
            {
                selected = (selected + 1) % items.Count;
            }
            // Only text lines are recorded here, while NativeUI draws the banner and item
            // rectangles with sprites.
            new UIText(title, new Point(0, 0), 1f).Draw();
            new UIText(subtitle, new Point(0, 1), 0.5f).Draw();
            for (int i = 0; i < items.Count; i++)
            {
                new UIText((i == selected ? "> " : "  ") + items[i].Text, new Point(0, i + 2), 0.5f).Draw();
            }
            if (Game.IsControlJustPressed(0, Control.FrontendAccept))
            {
                OnItemSelect?.Invoke(this, items[selected], selected);
            }
        }
    }

    public class UIMenuItem
    {
        internal readonly string Text;

        public UIMenuItem(string text)
        {
            Text = text;
        }
    }
}
