namespace DalviTra
{
    /// <summary>
    /// A grade option. Its backing field is named _gradeType but is exposed as CourseType.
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
            get { return _gradeType; }
            set
            {
                _gradeType = value;
                RaisePropertyChanged("CourseType");
            }
        }

        private string _gradeName;
        private int _gradeType;
    }
}
