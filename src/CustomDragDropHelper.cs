using System;
using System.Windows;

namespace DalviTra
{
    public static class CustomDragDropHelper
    {
        public static object currentDragObject;

        public static CustomDragDrop GetCustomDragDrop(UIElement element)
        {
            throw new NotImplementedException();
        }
    }
}
