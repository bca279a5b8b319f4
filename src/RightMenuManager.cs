using System;
using System.Collections.Generic;

namespace DalviTra
{
    public static class RightMenuManager
    {
        public static void Show(List<ListAlertItem> items, Action<ListAlertItem> callback, int x = 0, int y = 0)
        {
            throw new NotImplementedException();
        }
    }
}
