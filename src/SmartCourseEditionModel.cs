/*
 * Holds one node of a nested tree: an index, a name, an integer type, a position, the If_select
 * value, and a collection of child nodes of this same class. Every setter stores its value and
 * raises PropertyChanged for its own property on each assignment, even when the value does not
 * change, so bound views refresh every time. Nothing here checks ranges or nulls.
 */
using System.Collections.ObjectModel;

namespace DalviTra
{
    //课程类型相关
    public class SmartCourseEditionModel : BaseModel
    {
        public int CurrentIndex
        {
            get { return _currentIndex; }
            set
            {
                _currentIndex = value;
                RaisePropertyChanged("CurrentIndex");
            }
        }

        public string CourseName
        {
            get { return _courseName; }
            set
            {
                _courseName = value;
                RaisePropertyChanged("CourseName");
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

        public int CourseIndex
        {
            get { return _courseIndex; }
            set
            {
                _courseIndex = value;
                RaisePropertyChanged("CourseIndex");
            }
        }


        public int If_select
        {
            get { return if_select; }
            set
            {
                if_select = value;
                RaisePropertyChanged("If_select");
            }
        }


        /// <summary>
        /// Replacing the whole collection raises ChildModels. Adding or removing items inside it is
        /// reported by the ObservableCollection itself, not by this property.
        /// </summary>
        public ObservableCollection<SmartCourseEditionModel> ChildModels
        {
            get { return _childModels; }
            set
            {
                _childModels = value;
                RaisePropertyChanged("ChildModels");
            }
        }


        #region 数据属性

        private int _currentIndex;
        private string _courseName;
        private int _courseType;
        private int _courseIndex;
        private int if_select;
        private ObservableCollection<SmartCourseEditionModel> _childModels;

        #endregion
    }
}
