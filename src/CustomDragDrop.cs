using System;

namespace DalviTra
{
    public class CustomDragDrop
    {
        public event EventHandler BeginDraging;

        public event EventHandler FinishDrag;
    }
}
