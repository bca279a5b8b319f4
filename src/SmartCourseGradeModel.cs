/*
 * Holds a grade name and an integer course type. Each setter raises a change notification on every
 * assignment, including one that repeats the current value.
 */
namespace DalviTra
{
    /// <summary>
    /// A grade option.
    /// </summary>
    public class SmartCourseGradeModel : BaseModel
    {
        public string GradeName
        {
            get { return _gradeName; }
            set
            {
                _gradeName = value;
                RaisePropertyChanged("GradeName");
            }
        }

        public int CourseType
        {
            get { return _courseType; }
            set
            {
                _courseType = value;
                RaisePropertyChanged("CourseType");
            }
        }

        private string _gradeName;
        private int _courseType;
    }
}
