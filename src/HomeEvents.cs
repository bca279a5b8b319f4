/*
 * Message ids that pages send through MessengerHelper; the three export ids drive the loading
 * overlay's export progress text.
 */
namespace DalviTra
{
    public enum HomeEvents
    {
        PptImportWhenOpen,
        PptImportWithName,
        SmartPPTImportWhenOpen,
        DragFilesHandle,
        PRESENTATION_EXPORT_VIEW_STATUS_OPEN,
        PRESENTATION_EXPORT_VIEW_PROGRESS,
        PRESENTATION_EXPORT_VIEW_OVER,
        RestoreSmartCourseware
    }
}
