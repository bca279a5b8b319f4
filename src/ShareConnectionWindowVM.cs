using System;

namespace DalviTra
{
    public class ShareConnectionWindowVM
    {
        protected static ShareConnectionWindowVM instance;

        public static ShareConnectionWindowVM Instance
        {
            get { return instance ?? (instance = new ShareConnectionWindowVM()); }
        }

        public void ShowWindow(ShareUrlType type, string sid, string title, string url, string name)
        {
            throw new NotImplementedException();
        }
    }
}
