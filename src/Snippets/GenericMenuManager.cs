/*
 * Keeps a fixed stack of up to 16 menus, and only the top one gets Update and Draw. back pops a
 * menu, raises evtGoBackMenu, then tells the new top it has focus again.
 */
namespace Snippets
{
    internal class GenericMenuManager
    {
        const int MaxStackedMenus = 16;
        GenericMenu[] menuStack = new GenericMenu[MaxStackedMenus];
        /// <summary>
        /// The count of stacked menus; the top sits at currentMenu-1.
        /// </summary>
        int currentMenu;

        public delegate
            void GoBackMenu();
        public GoBackMenu evtGoBackMenu;

        public void clear()
        {
            currentMenu = 0;
        }
        public void addMenu(GenericMenu menu)
        {
            // A seventeenth push is dropped without calling Initialize.
            if (currentMenu >= MaxStackedMenus)
                return;
            menuStack[currentMenu++] = menu;
            menu.Initialize();
        }
        public void replaceMenu(GenericMenu menu)
        {
            if (currentMenu >= MaxStackedMenus)
                return;
            // Overwrites the top slot, leaving the count unchanged.
            currentMenu--;
            menuStack[currentMenu++] = menu;
            menu.Initialize();
        }
        public void back()
        {
            if (currentMenu > 0)
            {
                currentMenu--;
                if (evtGoBackMenu != null)
                    evtGoBackMenu();
                // Example: stack [A,B] goes to count 1, evtGoBackMenu fires, then
                // A.gotFocusFromBack runs.
                if (currentMenu > 0)
                    menuStack[currentMenu - 1].gotFocusFromBack();
            }
        }
        public GenericMenu getCurrentMenu()
        {
            if (currentMenu <= 0)
                return null;
            return menuStack[currentMenu-1];
        }
        public void Update(TordeNoTime gameTime)
        {
            if (currentMenu > 0)
                menuStack[currentMenu - 1].Update(gameTime);
        }

        public void Draw(TordeNoTime gameTime)
        {
            if (currentMenu > 0)
                menuStack[currentMenu - 1].Draw(gameTime);
        }
    }
}
