/*
 * Kind of link passed to ShareConnectionWindowVM.ShowWindow; it has one member.
 */
namespace DalviTra
{
    public enum ShareUrlType
    {
        SmartPresentationUrl
    }
}
