/*
 * Drives one shared dialog that either creates a new course book or edits an existing book's name,
 * preface, grade, subject and cover. ShowWithCreate or ShowWithEdit must run first. They fill the
 * form, set IsShow, and choose the mode by clearing or storing editBook, which OkCommand checks
 * later to route to CreateBook or EditBook. Both paths check the form in the same order, and
 * upload a local cover through BosHelper when CoverPath does not start with "http". They then hand
 * the book to CoursewareSyncManager. On success the caller's finish callback runs and the dialog
 * closes; on failure a tip is shown and the form stays open for another try.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace DalviTra

{
    public class SmartBookCreateVM : SmartCoursewareBaseVM, IHomeAlert
    {
        #region 单例

        /// <summary>
        /// Filled lazily by Instance. Every caller gets this one object, so form fields, mode and
        /// callback persist between openings until the next Show call overwrites them.
        /// </summary>
        protected static SmartBookCreateVM instance = null;

        public static SmartBookCreateVM Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SmartBookCreateVM();
                }

                return instance;
            }
        }

        #endregion

        /// <summary>
        /// The group a new book is filed under. Only UploadCreateToWeb reads it, and ShowWithEdit
        /// sets it to -1.
        /// </summary>
        private int groupId;
        /// <summary>
        /// Set by the last Show call and invoked with the saved book after a successful sync. It
        /// may be null, since both calls use ?.Invoke.
        /// </summary>
        private Action<SmartBookDbModel> finishCallback;
        /// <summary>
        /// Non-null means edit mode: OkCommand then calls EditBook instead of CreateBook, and
        /// UploadInfoChangeToWeb writes the form values into this same object.
        /// </summary>
        private SmartBookDbModel editBook;

        private string name = "";
        private string preface = "";
        private string coverPath = "";
        private string title;
        private bool isShow;
        /// <summary>
        /// Each Id is converted with int.Parse when saving and when matching a book in
        /// ShowWithEdit, so every Id here must stay a numeric string.
        /// </summary>
        public List<ComboxItemModel> GradeList { get; set; } = new List<ComboxItemModel>()
        {
            new ComboxItemModel()
            {
                Name = "一年级",
                Id = "1"
            },
            new ComboxItemModel()
            {
                Name = "二年级",
                Id = "2"
            },
            new ComboxItemModel()
            {
                Name = "三年级",
                Id = "3"
            },
            new ComboxItemModel()
            {
                Name = "四年级",
                Id = "4"
            },
            new ComboxItemModel()
            {
                Name = "五年级",
                Id = "5"
            },
            new ComboxItemModel()
            {
                Name = "六年级",
                Id = "6"
            }
        };

        /// <summary>
        /// Backing field for GradeSelect. It is public, so assigning it directly skips both the
        /// change notification and the lazy default.
        /// </summary>
        public ComboxItemModel gradeSelect = null;


        /// <summary>
        /// Ids are not consecutive (1, 2, 3, 10, 11). ShowWithEdit matches them against
        /// book.subject by numeric value, so a book with subject 4 keeps whatever subject was
        /// selected before.
        /// </summary>
        public List<ComboxItemModel> SubjectList { get; set; } = new List<ComboxItemModel>()
        {
            new ComboxItemModel()
            {
                Name = "数学",
                Id = "1"
            },
            new ComboxItemModel()
            {
                Name = "英语",
                Id = "2"
            },
            new ComboxItemModel()
            {
                Name = "语文",
                Id = "3"
            },
            new ComboxItemModel()
            {
                Name = "音乐",
                Id = "10"
            },
            new ComboxItemModel()
            {
                Name = "美术",
                Id = "11"
            }
        };

        /// <summary>
        /// Every CoverUrl here starts with "http", so a cover picked from this list goes straight
        /// to the sync step without the BosHelper upload.
        /// </summary>
        public ObservableCollection<SmartCoverModel> DefaultCoverList { get; set; } =
            new ObservableCollection<SmartCoverModel>()
            {
                new SmartCoverModel()
                {
                    CoverUrl = "https://cdn.example/ktb/usercourse/ce4196ea-b237-4d00-8009-b3b41ade43d0"
                },
                new SmartCoverModel()
                {
                    CoverUrl = "https://cdn.example/ktb/usercourse/a8554eed-f534-43f5-bc6a-0e84072a1f97"
                },
                new SmartCoverModel()
                {
                    CoverUrl = "https://cdn.example/ktb/usercourse/c31043ee-0712-4e5f-b826-67256647e115"
                }
            };

        /// <summary>
        /// Backing field for DefaultCoverSelect; writing it directly skips the IsSelected
        /// bookkeeping done in the property setter.
        /// </summary>
        public SmartCoverModel defaultCoverSelect = null;
        public ComboxItemModel subjectSelect = null;
        private RelayCommand okCommand;
        private RelayCommand cancelCommand;
        private RelayCommand addCover;


        #region 事件属性

        /// <summary>
        /// Invoked from the IsShow setter on every assignment, even when the value is unchanged,
        /// because the call does not depend on what Set returns.
        /// </summary>
        public IsShowChangedDelegate IsShowChangedEvent { get; set; }

        #endregion

        #region Prop属性

        private PresentationDbCommand dbCommand => new PresentationDbCommand(this);

        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }

        public bool IsShow
        {
            get { return isShow; }
            set
            {
                Set(ref isShow, value);
                IsShowChangedEvent?.Invoke();
            }
        }

        public string Name
        {
            get { return name; }
            set { Set(ref name, value); }
        }

        public string Preface
        {
            get { return preface; }
            set { Set(ref preface, value); }
        }

        public string CoverPath
        {
            get { return coverPath; }
            set { Set(ref coverPath, value); }
        }

        public ComboxItemModel GradeSelect
        {
            get
            {
                // Until something is chosen, the third entry (Id "3") is used, so saving with no
                // explicit pick stores grade 3.
                if (gradeSelect == null)
                {
                    gradeSelect = GradeList[2];
                }

                return gradeSelect;
            }
            set { Set(ref gradeSelect, value); }
        }


        public SmartCoverModel DefaultCoverSelect
        {
            get { return defaultCoverSelect; }
            set
            {
                // Clears the flag on the previous cover before flagging the new one, so at most
                // one cover is highlighted as long as selection goes through this setter. Passing
                // null just unselects the old one.
                if (defaultCoverSelect != null)
                {
                    defaultCoverSelect.IsSelected = false;
                }

                if (value != null)
                {
                    value.IsSelected = true;
                }

                defaultCoverSelect = value;
                // Raised by name because the field is assigned by hand rather than through Set; it
                // fires even when the same cover is assigned again.
                RaisePropertyChanged("DefaultCoverSelect");
            }
        }

        public ComboxItemModel SubjectSelect
        {
            get
            {
                // Defaults to the second entry (Id "2"), which is what gets saved when no subject
                // is picked.
                if (subjectSelect == null)
                {
                    subjectSelect = SubjectList[1];
                }

                return subjectSelect;
            }
            set { Set(ref subjectSelect, value); }
        }

        #endregion


        #region 接收命令

        /// <summary>
        /// 提交命令
        /// </summary>
        public RelayCommand OkCommand
        {
            get
            {
                // Built once on first read and reused. The mode is checked each time the command
                // runs, so one instance serves both create and edit.
                return okCommand ?? (okCommand = new RelayCommand(() =>
                {
                    if (editBook != null)
                    {
                        EditBook();
                    }
                    else
                    {
                        CreateBook();
                    }
                }));
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public RelayCommand CancelCommand
        {
            get
            {
                // Only hides the dialog; the typed values stay in the shared instance until the
                // next Show call resets them.
                return cancelCommand ?? (cancelCommand = new RelayCommand(() => { IsShow = false; }));
            }
        }

        /// <summary>
        /// 添加封面
        /// </summary>
        public RelayCommand AddCover
        {
            get
            {
                return addCover ?? (addCover = new RelayCommand(() =>
                {
                    // An empty or null path means no file was picked, and the current cover is
                    // left as it is.
                    var path = FileManager.ImportFileByType(FileManager.LocalFileType.Images);
                    if (!string.IsNullOrEmpty(path))
                    {
                        // A local file replaces any default cover, so that cover's highlight is
                        // cleared. CoverPath then holds a local path, which CreateBook or EditBook
                        // will upload.
                        DefaultCoverSelect = null;
                        CoverPath = path;
                    }
                }));
            }
        }

        private RelayCommand<SmartCoverModel> _checkCoverCommand;

        /// <summary>
        /// 勾选封面
        /// </summary>
        public RelayCommand<SmartCoverModel> CheckCoverCommand
        {
            get
            {
                return _checkCoverCommand ?? (_checkCoverCommand = new RelayCommand<SmartCoverModel>((data) =>
                {
                    // Clicking the chosen cover again toggles it off and empties CoverPath, so the
                    // next OK stops at the missing-cover tip.
                    if (DefaultCoverSelect == data)
                    {
                        DefaultCoverSelect = null;
                        CoverPath = "";
                    }
                    else
                    {
                        DefaultCoverSelect = data;
                        CoverPath = data.CoverUrl;
                    }
                }));
            }
        }

        #endregion


        #region 课件界面切换

        /// <summary>
        /// Clearing editBook makes OkCommand route to CreateBook. Grade and subject are not reset,
        /// so they keep the previous use's values or their defaults.
        /// </summary>
        public void ShowWithCreate(int groupId, Action<SmartBookDbModel> finish)
        {
            this.groupId = groupId;
            this.finishCallback = finish;
            editBook = null;
            Title = "新建AI课程";
            IsShow = true;
            Name = "";
            Preface = "";
            // The first default cover is preselected, so a new book starts with an http cover and
            // needs no upload unless a file is imported.
            DefaultCoverSelect = DefaultCoverList[0];
            CoverPath = DefaultCoverSelect.CoverUrl;
        }

        public void CreateBook()
        {
            // Checks run in a fixed order (name, preface, cover) and stop at the first empty field
            // with a tip, so one message is shown per click.
            if (string.IsNullOrEmpty(Name))
            {
                TipManager.Tips("请填写课程名称");
                return;
            }

            if (string.IsNullOrEmpty(Preface))
            {
                TipManager.Tips("请填写课程简介");
                return;
            }

            if (string.IsNullOrEmpty(CoverPath))
            {
                TipManager.Tips("请选择封面");
                return;
            }

            // A path starting with "http" is treated as already hosted and sent as is; anything
            // else is a local file that is uploaded first.
            if (CoverPath.StartsWith("http"))
            {
                UploadCreateToWeb(CoverPath);
                return;
            }

            LoadingManager.Show("正在创建课程...");
            // The upload result arrives in a callback, and its handling is moved onto the main
            // thread with AsynHelper.MainSyncDo before it touches the loading overlay or starts
            // the sync.
            BosHelper.Put(CoverPath, (res, url) =>
            {
                AsynHelper.MainSyncDo(() =>
                {
                    // The upload overlay is hidden first; UploadCreateToWeb then shows its own
                    // overlay for the sync step.
                    LoadingManager.Hide();
                    if (res)
                    {
                        UploadCreateToWeb(url);
                    }
                    else
                    {
                        TipManager.Tips("上传封面失败，请重试");
                    }
                });
            }, "", "ktb/usercourse/");
        }

        private void UploadCreateToWeb(string coverUrl)
        {
            // id "0" is sent for a book with no server id yet. Subject and grade come from
            // int.Parse of the chosen Ids, so untouched defaults give subject 2 and grade 3.
            var book = new SmartBookDbModel()
            {
                id = "0",
                group_id = this.groupId,
                book_name = this.Name,
                update_time = Convert.ToInt32(TimeHelper.GetTimeStamp(true)),
                user_id = UserInfo.User.user_id,
                author = UserInfo.User.real_name,
                preface = this.Preface,
                subject = int.Parse(this.SubjectSelect.Id),
                grade = int.Parse(this.GradeSelect.Id),
                cover_url = coverUrl
            };
            // Each new book gets exactly one starting menu. LocalId falls back to an empty string
            // when the time string is null.
            var menu = new CoursewareBookMenu()
            {
                id = "0",
                LocalId = TimeHelper.GetTimeFormatString() ?? "",
                name = "默认目录",
                CurrentNode = 0,
                UpdateType = 1,
                sort = 1
            };
            book.menus = new ObservableCollection<CoursewareBookMenu>() {menu};
            LoadingManager.Show("正在上传课件...");
            new CoursewareSyncManager(this).SyncAdd(book, (success, res) =>
            {
                LoadingManager.Hide();
                // On success the callback runs before RefreshShow and before the dialog closes. On
                // failure nothing closes, so OK can be pressed again with the same values.
                if (success)
                {
                    finishCallback?.Invoke(book);
                    book.RefreshShow();
                    this.IsShow = false;
                }
                else
                {
                    TipManager.Tips("课程书本创建失败，请重试");
                }
            });
        }

        /// <summary>
        /// 编辑课程基本信息
        /// </summary>
        /// <param name="book"></param>
        /// <param name="finish"></param>
        public void ShowWithEdit(SmartBookDbModel book, Action<SmartBookDbModel> finish = null)
        {
            // Storing the book switches OkCommand to EditBook.
            this.editBook = book;
            this.groupId = -1;
            this.finishCallback = finish;
            Title = "修改课程基本信息";
            IsShow = true;
            Name = book.book_name;
            Preface = book.preface;
            // Grade and subject are matched by the numeric value of the Id. When nothing matches,
            // the loop ends without assigning and the previous selection stays.
            foreach (var g in GradeList)
            {
                if (int.Parse(g.Id) == book.grade)
                {
                    GradeSelect = g;
                    break;
                }
            }

            foreach (var v in SubjectList)
            {
                if (int.Parse(v.Id) == book.subject)
                {
                    SubjectSelect = v;
                    break;
                }
            }

            // The cover starts as the book's stored URL with nothing highlighted. If that URL
            // equals a default cover's, that cover is highlighted too, and CoverPath keeps the
            // same value.
            CoverPath = book.cover_url;
            DefaultCoverSelect = null;
            foreach (var cover in DefaultCoverList)
            {
                if (cover.CoverUrl == book.cover_url)
                {
                    DefaultCoverSelect = cover;
                    CoverPath = DefaultCoverSelect.CoverUrl;
                    break;
                }
            }
        }

        public void EditBook()
        {
            if (string.IsNullOrEmpty(Name))
            {
                TipManager.Tips("请填写课程名称");
                return;
            }

            if (string.IsNullOrEmpty(Preface))
            {
                TipManager.Tips("请填写课程简介");
                return;
            }

            if (string.IsNullOrEmpty(CoverPath))
            {
                TipManager.Tips("请选择课程封面");
                return;
            }

            // A stored or default cover starts with "http" and is reused without upload; only a
            // newly imported local file goes through BosHelper.
            if (CoverPath.StartsWith("http"))
            {
                UploadInfoChangeToWeb(CoverPath);
                return;
            }

            LoadingManager.Show("正在上传课程修改...");
            BosHelper.Put(CoverPath, (res, url) =>
            {
                AsynHelper.MainSyncDo(() =>
                {
                    LoadingManager.Hide();
                    if (res)
                    {
                        UploadInfoChangeToWeb(url);
                    }
                    else
                    {
                        TipManager.Tips("上传封面失败，请重试");
                    }
                });
            }, "", "ktb/usercourse/");
        }

        private void UploadInfoChangeToWeb(string coverUrl)
        {
            // Form values are written into editBook before the sync starts, so they remain on that
            // object whether or not the sync succeeds.
            editBook.cover_url = coverUrl;
            editBook.book_name = Name;
            editBook.preface = Preface;
            editBook.subject = int.Parse(this.SubjectSelect.Id);
            editBook.grade = int.Parse(this.GradeSelect.Id);

            LoadingManager.Show("正在上传课程修改...");
            new CoursewareSyncManager(this).SyncBookInfoChange(editBook, (success) =>
            {
                LoadingManager.Hide();
                // On success the same edited object is passed to the callback, then refreshed, and
                // the dialog closes; on failure only a tip is shown.
                if (success)
                {
                    finishCallback?.Invoke(editBook);
                    editBook.RefreshShow();
                    this.IsShow = false;
                }
                else
                {
                    TipManager.Tips("课程书本信息修改失败，请重试");
                }
            });
        }

        #endregion
    }
}
