/*
 * Only names are defined; their values follow the default numbering from 0 to 5.
 */
namespace DalviTra
{
    public enum SmartBlockEvents
    {
        RefreshCoursewareList,
        SECOND_LEVEL_CURRICULUM_SELECTED,
        SelectBaseCourseFamilyHandle,
        InsertSiblingNodes,
        DidFinishLoadDataEvent,
        ModifyBook
    }
}
