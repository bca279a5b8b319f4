/*
 * One selectable cover: its URL plus a selection flag that SmartBookCreateVM sets and clears
 * through DefaultCoverSelect, so a view can highlight the chosen cover.
 */
namespace DalviTra
{
    public class SmartCoverModel : BaseModel
    {
        private string coverUrl;
        private bool isSelected;

        public string CoverUrl
        {
            get { return coverUrl; }
            set
            {
                coverUrl = value;
                RaisePropertyChanged("CoverUrl");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
