/*
 * Drives the main window of a file converter. It builds a fixed catalogue of conversion functions
 * and keeps a separate queue of input files for each function key. It starts conversions on
 * background tasks and reports their progress through bindable properties. The constructor fills
 * the catalogue and defaults, then loads the license through Register to derive the trial state
 * (IsVip, UsedDays, CanUse, LeftDays). Files arrive through the file dialog, a folder, or drag and
 * drop, and all of them pass through AddFiles. Start turns the selected function's queue into one
 * merge job or one job per file, and the DoConvert overloads turn converter progress callbacks
 * into Status values, IsProcessing and CurrentFiles notifications.
 */
using System;
using System.Collections.Generic;
using DevExpress.Mvvm;
using SolmeRen.Core.Tools;
using System.Linq;
using SolmeRen.Core.Entity;
using System.Collections.ObjectModel;
using System.IO;
using SolmeRen.Core;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using System.Threading.Tasks;

namespace SolmeRen.ViewModel
{
    /// <summary>
    /// Built through Create, because ViewModelSource generates a subclass in which the virtual
    /// properties raise change notifications and the GetService lookups used below can find the
    /// services registered in the view.
    /// </summary>
    public class MainViewModel 
    {
        /// <summary>
        /// Supplies the stored user record and accepts new license data; GetUser and
        /// OpenRegisterView are its only callers.
        /// </summary>
        private readonly Register _register;
        /// <summary>
        /// Null when no user record is available; IsVip and UsedDays both treat null as an
        /// unregistered user with no first-run date.
        /// </summary>
        private UserInfoModel _user;
        /// <summary>
        /// Created lazily by OpenRegisterView and reused between openings; until then it is null,
        /// and OpenConfirmDialog passes it to its dialog as it is.
        /// </summary>
        private RegisterViewModel _registrationViewModel;
        private BnMessageViewModel _bnMessageViewModel;

        /// <summary>
        /// Number of per-file conversions started and not yet reported finished: Start increments
        /// it once per file, and the per-file progress handler decrements it when a status outside
        /// 0..99 arrives.
        /// </summary>
        private int processingCount = 0;
        public MainViewModel()
        {
            // Init must run first so the catalogue, SelectedFunction and output defaults exist
            // before anything else reads them.
            Init();
            // The register has to exist before GetUser, which reads the user record from it.
            this._register = new Register();
            this.GetUser();
            _bnMessageViewModel= null;
            _registrationViewModel = null;

        }

        /// <summary>
        /// Only runs the update check, which opens a dialog through the keyed message service and
        /// therefore needs the view's services to be in place.
        /// </summary>
        public void OnLoaded()
        {
            CheckVersion();
        }
        private void CheckVersion()
        {
            try
            {
                var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                WebUtils web = new WebUtils();
               var versions= web.DoPost<IEnumerable<BnAppVersion>>("checkVersion", new Dictionary<string, string>());
              var  latest=   versions.OrderByDescending(x => x.created).FirstOrDefault();

                // Applied before the comparisons, so the server's log level takes effect even when
                // no upgrade is offered.
                BnLogger.LogLevel = latest.LogLevel;
               if(new Version(version).CompareTo(new Version(latest.LatestVersion))>=0)
                {
                    return;//latest
                }

                // Versions at or below IgnorVersion are not offered the upgrade.
                if (new Version(version).CompareTo(new Version(latest.IgnorVersion)) <= 0)
                    return;

                // The handlers of both commands do nothing; the outcome depends only on which
                // command object ShowDialog returns.
                var cmdOk = new UICommand()
                {
                    Caption = "OK",
                    IsCancel = false,
                    IsDefault = true,
                    Command = new DelegateCommand<System.ComponentModel.CancelEventArgs>(x => this.myExecuteMethod(),
                      x => true)
                };
                var cmdCancel = new UICommand
                {
                    Caption = "Cancel",
                    IsCancel = true,
                    IsDefault = false,
                    Command = new DelegateCommand<System.ComponentModel.CancelEventArgs>(x => this.myExecuteMethod(),
                    x => true)
                };

                // The message view model is shared with ShowMessageDialog, so only its msg text
                // changes between dialogs.
                if (this._bnMessageViewModel ==null) this._bnMessageViewModel = new BnMessageViewModel();

                _bnMessageViewModel.msg = String.Format("There is a new version alivable[{0}], click ok to upgrade to latest version", latest.LatestVersion);
                var result = this.MessageDialogService.ShowDialog(
                                dialogCommands: new List<UICommand>() { cmdOk, cmdCancel },
                                title: "Information",
                                viewModel: this._bnMessageViewModel);


                    // Any return value other than the Cancel command object, including the OK
                    // command, goes on to GetNewVersion.
                    if (result != cmdCancel)
                        GetNewVersion(latest.DownLoadUrl);

            }
            catch (Exception)
            {
                
            }                                

            
        }
        /// <summary>
        /// Starts the shell on a fixed web page and then shuts the application down with exit code
        /// -1, so control does not return to the caller's UI.
        /// </summary>
        private void GetNewVersion(string downloadUrl)
        {
            System.Diagnostics.Process.Start("http://www.converter-site.example/pdf-converter.html");
            Application.Current.Shutdown(-1);
        }
        /// <summary>
        /// The unkeyed dialog service hosts the registration dialog; "c" and "m" select the
        /// confirmation and message services, and these keys must match the names the view
        /// registers.
        /// </summary>
        protected IDialogService DialogService { get { return this.GetService<IDialogService>(); } }
        protected IDialogService ConfirmDialogService { get { return this.GetService<IDialogService>("c"); } }
        protected IDialogService MessageDialogService { get { return this.GetService<IDialogService>("m"); } }
        /// <summary>
        /// Reloads the user record, hands it to BnLogger, and refreshes every trial-related value.
        /// SetLeftDays assigns LeftDays, whose virtual setter raises its own notification, so only
        /// the computed properties are raised here.
        /// </summary>
        private void GetUser()
        {
            this._user = this._register.GetUserInfo();
            BnLogger.UserInfo = this._user;
            this.RaisePropertyChanged(x => this.IsVip);
            this.SetLeftDays();
            this.RaisePropertyChanged(x => this.CanUse);
            this.RaisePropertyChanged(x => this.UsedDays);
        }
        /// <summary>
        /// True only when a user record exists and reports itself valid.
        /// </summary>
        public bool IsVip
        {
            get
            {
                return (_user != null && _user.IsValid);
            }
        }
        /// <summary>
        /// Non-VIP users keep access through the seventh day: UsedDays 7 gives true, UsedDays 8
        /// gives false.
        /// </summary>
        public bool CanUse
        {
            get
            {
                return (IsVip || UsedDays <= 7);
            }
        }
        /// <summary>
        /// Whole days between now and FirstRunDateTime. With no user, or a string TryParse rejects,
        /// the first-run date stays DateTime.MinValue, so the count runs to hundreds of thousands
        /// of days and the trial counts as over. Duration makes a future first-run date count as
        /// positive too. Example: a first run 3 days and 5 hours ago gives 3.
        /// </summary>
        public int UsedDays
        {
            get
            {

                DateTime firstRunDatetTime = DateTime.MinValue;
                if (_user != null)
                    DateTime.TryParse(_user.FirstRunDateTime, out firstRunDatetTime);

                DateTime registerDateTime = DateTime.Now;
                TimeSpan ts1 = new TimeSpan(registerDateTime.Ticks);
                TimeSpan ts2 = new TimeSpan(firstRunDatetTime.Ticks);
                TimeSpan ts = ts1.Subtract(ts2).Duration();
                return ts.Days;
            }
        }
        /// <summary>
        /// Formats 7 minus UsedDays for display. For example, UsedDays 2 gives " (5 days left) ",
        /// which OpenRegisterView appends to its "Keep Trial" caption.
        /// </summary>
        public void SetLeftDays()
        {           

            int leftDays = 7 - UsedDays;
            this.LeftDays = String.Format(" ({0} days left) ", leftDays);

        }
        /// <summary>
        /// GetRequiredService throws when no such service is registered, unlike the GetService
        /// lookups around it, which return null.
        /// </summary>
        private IMessageBoxService MessageBoxService
        {
            get { return this.GetRequiredService<IMessageBoxService>(); }
        }
        private IOpenFileDialogService OpenFileDialogService { get { return this.GetService<IOpenFileDialogService>(); } }
        private IFolderBrowserDialogService FolderBrowserDialogService { get { return this.GetService<IFolderBrowserDialogService>(); } }
        public virtual string LeftDays { get; set; }
        public virtual string AppVersion { get; set; }
        public virtual string HomeUrl { get; set; }
        public virtual bool IsProcessing { get; set; }
        /// <summary>
        /// 0 writes output next to the input files; any other value with a non-blank
        /// CustomOutputFolder sends output to that folder, and Start creates the folder if needed.
        /// </summary>
        public virtual int SelectedOutputType { get; set; }
        /// <summary>
        /// Passed as the Mode of each per-file conversion; merge jobs do not read it.
        /// </summary>
        public virtual int SelectedConvertMode { get; set; }
        public virtual string CustomOutputFolder { get; set; }
        /// <summary>
        /// Its Key decides the accepted extensions, the file dialog filter, the queue shown in
        /// CurrentFiles and the conversion Start performs.
        /// </summary>
        public virtual SubFunc SelectedFunction { get; set; }
         /// <summary>
         /// Holds one CFunc for each function key that has received files; AddFiles creates entries
         /// on demand, so lookups by key elsewhere may find none.
         /// </summary>
         public virtual ObservableCollection<CFunc> InputList { get; set; }

        public ReadOnlyCollection<ConvertFunc> AllConvertFuns { get; set; } 
        /// <summary>
        /// Called from the constructor before the user record is loaded. It sets output defaults,
        /// builds the three-group catalogue, selects the first function, and resolves the purchase
        /// URL and version text.
        /// </summary>
        private void Init()
        {
            this.SelectedOutputType = 0;
            this.SelectedConvertMode = 0;
            // Path.Combine throws when the appdata variable is missing, and the catch then falls
            // back to the CustomOutputFolder application setting.
            try
            {
                this.CustomOutputFolder = Path.Combine(System.Environment.GetEnvironmentVariable("appdata"),
                    "PrireVel PDF Convert Pro"
                    );
            }
            catch (System.Exception)
            {

                this.CustomOutputFolder = System.Configuration.ConfigurationManager.AppSettings["CustomOutputFolder"];
            }
            this.InputList = new ObservableCollection<CFunc>();


            // Key prefixes group the functions: "1-" reads PDF, "2-" writes PDF and "3-" applies
            // PDF tools. AddFiles, OpenFile and Start branch on these prefixes and on exact keys.
            // Start appends TargetExt to the input's base name, so "report.pdf" under 1-01 becomes
            // "report.docx" and under 3-03 becomes "report_Compressed.pdf".
            var result = new List<ConvertFunc>();
            var pdfToOthers = new List<SubFunc>();
            pdfToOthers.Add(new SubFunc { Key = "1-01", Image="\ue793", TargetExt = ".docx", Name = "PDF To Word", Info = "" });
            pdfToOthers.Add(new SubFunc { Key = "1-02", Image = "\ue6dc", TargetExt = ".xlsx", Name = "PDF To Excel", Info = "" });
            pdfToOthers.Add(new SubFunc { Key = "1-03", Image = "\ue6a7", TargetExt = ".pptx", Name = "PDF To PPT", Info = "" });
            pdfToOthers.Add(new SubFunc { Key = "1-04",Image = "\ue794",TargetExt = ".html", Name = "PDF To HTML", Info = "" });
            pdfToOthers.Add(new SubFunc { Key = "1-05", Image = "\ue63a", TargetExt = ".txt", Name = "PDF To TXT", Info = "" });
                pdfToOthers.Add(new SubFunc { Key = "1-06", Image = "\ue70d", TargetExt = ".png", Name = "PDF To IMAGE", Info = "" });
            pdfToOthers.Add(new SubFunc { Key = "1-07", Image = "\ue6a7", TargetExt = ".epub", Name = "PDF To EPub", Info = "" });

            var othersToPdf = new List<SubFunc>();
            othersToPdf.Add(new SubFunc { Key = "2-01", Image = "\ue939", TargetExt = ".pdf", Name = "Word To PDF", Info = "supported file type:docx" });
            othersToPdf.Add(new SubFunc { Key = "2-02",  Image = "\ue937", TargetExt = ".pdf", Name = "Excel To PDF", Info = "supported file type:xlsx" });
            othersToPdf.Add(new SubFunc { Key = "2-03",  Image = "\ue938", TargetExt = ".pdf", Name = "PPT To PDF", Info = "supported file type:pptx" });
            othersToPdf.Add(new SubFunc { Key = "2-04",  Image = "\ue93a", TargetExt = ".pdf", Name = "IMAGE To PDF", Info = "supported file types:png,jpg,jpeg,gif,bmp,tif,tiff" });
            othersToPdf.Add(new SubFunc { Key = "2-05",  Image = "\ue93e", TargetExt = ".pdf", Name = "DWG To PDF", Info = "supported file type:DWG" });
            var pdfTools = new List<SubFunc>();
            pdfTools.Add(new SubFunc { Key = "3-01",  Image = "\ue936", TargetExt = "_Split.pdf", Name = "PDF Split", Info = "" });
            pdfTools.Add(new SubFunc { Key = "3-02",  Image = "\ue935", TargetExt = "_Decryped.pdf", Name = "PDF Remove Password", Info = "" });
            pdfTools.Add(new SubFunc { Key = "3-03", Image = "\ue934", TargetExt = "_Compressed.pdf", Name = "PDF Compress", Info = "" });
            pdfTools.Add(new SubFunc { Key = "3-04", Image = "\ue933", TargetExt = "_Combined.pdf", Name = "PDF Combine", Info = "" });
            // TargetExt is empty here, so the output path is the input's base name with no
            // extension.
            pdfTools.Add(new SubFunc { Key = "3-05",  Image = "\ue932", TargetExt = "", Name = "PDF Extract Images", Info = "" });
            
            result.Add(new ConvertFunc("Convert PDF To Other Files", null, pdfToOthers));
            result.Add(new ConvertFunc("Convert Files To PDF", null, othersToPdf));
            result.Add(new ConvertFunc("PDF Tools", null, pdfTools));
            AllConvertFuns = new ReadOnlyCollection<ConvertFunc>(result);
            // Each sub-function gets its ImageUrl looked up by Key; the Image strings above are
            // left as they are.
            AllConvertFuns.SelectMany(x => x.SubFuncs).ForEach(x =>
            {             
                x.ImageUrl = ImageHelper.GetImage(x.Key);
            });

            // Selects the first sub-function of the first group, which is key 1-01.
            SelectedFunction = AllConvertFuns.FirstOrDefault().SubFuncs.FirstOrDefault();
            
            // A non-empty "home" application setting replaces the built-in purchase page that "Buy
            // Now" opens.
            var home = System.Configuration.ConfigurationManager.AppSettings["home"];
            if (!string.IsNullOrEmpty(home))
            {
                HomeUrl = home;
            }
            else
            {
                HomeUrl = "http://www.converter-site.example/buy.html#pdfconverter";
            }
            AppVersion = String.Format("Version:{0}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

        }


        /// <summary>
        /// Adds files to the queue of the selected function, creating the queue on first use. Only
        /// files whose lower-cased extension is in the list for that key are queued. Each accepted
        /// file starts a background task that fills in its size, and its page count for 3-02. Paths
        /// already in the queue are not filtered here; only DropFile checks for them.
        /// </summary>
        public void AddFiles(List<String> files)
        {
            if (SelectedFunction == null)
                return;
            var bInvalidFile = false;
            var selectfunc = SelectedFunction.Key;
            if (!InputList.Any(x => x.Key.Equals(selectfunc)))
            {
                InputList.Add(new CFunc { Key = selectfunc, InputFiles = new ObservableCollection<InputModel>() });
            }
            var currentFun = InputList.First(x => x.Key.Equals(selectfunc));

            var validexts = GetValidFileExtention(selectfunc);
            foreach (var inputFile in files)
            {
                var ext = Path.GetExtension(inputFile);
                // A path with no extension gives an empty string, which no extension list
                // contains, so that file is not queued.
                if (string.IsNullOrEmpty(ext))
                    ext = string.Empty;
                if (validexts.Contains(ext.ToLower()))
                {
                    var f = new InputModel { FileName = inputFile };
                    currentFun.InputFiles.Add(f);
                    // GetInputFileInfo reads SelectedFunction when the task runs, not the key that
                    // was selected when the file was added.
                    Task.Factory.StartNew(() => this.GetInputFileInfo(f));
                }
                else
                    bInvalidFile = true;
            }
            // Adding items to InputFiles does not change the InputList property, so the dependent
            // properties are raised by hand.
            RaiseRelatedPropertyChanged();

        }
        /// <summary>
        /// Chooses by prefix: "1-" and "3-" accept only .pdf, and "2-" accepts the union of all
        /// office, image, drawing and epub extensions. Any other key gets an empty list, so
        /// AddFiles rejects every file.
        /// </summary>
        private List<string> GetValidFileExtention(string selectedFunction)
        {
            if (selectedFunction.StartsWith("1-") || selectedFunction.StartsWith("3-"))
            {
                return new List<string>() { ".pdf" };
            }
            else if (selectedFunction.StartsWith("2-"))
            {
                return new List<string>() { ".doc",".docx",".xls",".xlsx",".ppt",".pptx",".jpg",".jpeg",".gif",".png",".bmp",".tif",".tiff",".dwg",".epub" };
            }
            else
            {
                return new List<string>() { };
            }

        }
        /// <summary>
        /// If the dialog is cancelled, the current output folder is kept.
        /// </summary>
        public void PickOutputFolder()
        {
            if (FolderBrowserDialogService.ShowDialog() == false) return;
            CustomOutputFolder = FolderBrowserDialogService.ResultPath;

        }

        /// <summary>
        /// Sets the dialog filter for the selected key: PDF for "1-" and "3-", one type each for
        /// 2-01 to 2-05. Selected paths still go through AddFiles, whose "2-" list is wider than
        /// any single filter. Multiselect is switched on only when the service is the concrete
        /// OpenFileDialogService.
        /// </summary>
        public void OpenFile()
        {
            if (SelectedFunction == null) return;
        

            var result = false;
            if (SelectedFunction.Key.StartsWith("1-") || SelectedFunction.Key.StartsWith("3-"))       
            {
                
                OpenFileDialogService.Filter = "Adobe PDF File(pdf)|*.pdf";
                
            }

            else 
            if (SelectedFunction.Key.Equals("2-01"))
            {

                OpenFileDialogService.Filter = "MS Word File(docx)|*.docx";
            }
            else if (SelectedFunction.Key.Equals("2-02"))
            {

                OpenFileDialogService.Filter = "MS Excel File(xlsx)|*.xlsx";
            }
            else if (SelectedFunction.Key.Equals("2-03"))
            {

                OpenFileDialogService.Filter = "MS Power Point File(pptx)|*.pptx";
            }
            else if (SelectedFunction.Key.Equals("2-04"))
            {

                OpenFileDialogService.Filter = "Image files (jpg, jpeg, jpe, gif, png,bmp,tif,tiff) | *.jpg; *.jpeg; *.jpe; *.gif; *.png;*.bmp;*.tif;*.tiff";
            }
            else if (SelectedFunction.Key.Equals("2-05"))
            {

                OpenFileDialogService.Filter = "MS Word File(dwg)|*.DWG";
            }

            

            // Multiselect is not part of the service interface, so the cast is needed to reach it.
            var openFileDialogService = OpenFileDialogService as OpenFileDialogService;
            if (openFileDialogService != null) openFileDialogService.Multiselect = true;
            result = OpenFileDialogService.ShowDialog();                         
            if (!result) return;             
            AddFiles(OpenFileDialogService.Files.Select(x => x.GetFullName()).ToList());

        }

        /// <summary>
        /// Reads only the top-level files of the chosen folder. AddFiles then keeps those with
        /// accepted extensions, and no check against files already queued is made here.
        /// </summary>
        public void OpenFolder()
        {
            if (SelectedFunction == null) return;
            if (FolderBrowserDialogService.ShowDialog() == false) return;
            var dirname = FolderBrowserDialogService.ResultPath;
            DirectoryInfo dir = new DirectoryInfo(dirname);
            FileInfo[] files = dir.GetFiles();

            AddFiles(files.Select(x => x.FullName).ToList());

        }

        /// <summary>
        /// Asks for confirmation first. It then removes every item of the current queue by passing
        /// the index list 0..Count-1 to RemoveMultiple.
        /// </summary>
        public void DeleteAllFiles()
        {
            if (SelectedFunction == null) return;
            if (!OpenConfirmDialog()) return;
            var currentFun = InputList.FirstOrDefault((x) => x.Key.Equals(SelectedFunction.Key));
            if (currentFun == null) return;
            var toDeleteList = new List<int>();
            for (int i = 0; i < currentFun.InputFiles.Count; i++)
            {
                toDeleteList.Add(i);
            }
            DevExpress.Xpf.Core.DragDrop.Native.ListExtensions.RemoveMultiple(currentFun.InputFiles, toDeleteList.ToArray());
            RaiseRelatedPropertyChanged();
        }

        /// <summary>
        /// Removes the first queued item whose FileName matches the path exactly; nothing happens
        /// when the queue or the file is not found.
        /// </summary>
        public void RemoveFile(string fname)
        {

            var currentFun = InputList.FirstOrDefault((x) => x.Key.Equals(SelectedFunction.Key));

            if (currentFun == null)
                return;

            var list = currentFun.InputFiles;
            
            var f = list.FirstOrDefault(i => i.FileName == fname);
            if (f == null)
                return;
            list.Remove(f);            
            RaiseRelatedPropertyChanged();


        }

        /// <summary>
        /// CurrentFiles returns a new copied list on every read, so bindings see queue changes only
        /// when these notifications are raised.
        /// </summary>
        private void RaiseRelatedPropertyChanged()
        {

            this.RaisePropertyChanged(x => x.ShowDragContainer);
            this.RaisePropertyChanged(x => x.CurrentFiles);
            this.RaisePropertyChanged(x => x.IsPdfToWord);
        }


        /// <summary>
        /// The per-file column is a password field for 3-02 and a page range for every other
        /// function.
        /// </summary>
        [DependsOnProperties("SelectedFunction")]
        public string PageHeader
        {
            get
            {
                string header = "Page Range";
                if (SelectedFunction!=null && SelectedFunction.Key.Equals("3-02"))
                {
                    header = "Password";
                }
                return header;
            }
        }
        /// <summary>
        /// True for every function except 3-02, and also when nothing is selected.
        /// </summary>
        [DependsOnProperties("SelectedFunction")]
        public Boolean PageHeaderExample
        {
            get
            {
                Boolean pageheaderNeed = false;
                var showheader = (SelectedFunction == null ) ? true : !SelectedFunction.Key.Equals("3-02");
                
                if (showheader)
                {
                    
                       
                         pageheaderNeed = true;                       
                  
                }
                return pageheaderNeed;
            }
        }

        /// <summary>
        /// The inverse of PageHeaderExample: true only when 3-02 is selected.
        /// </summary>
        [DependsOnProperties("SelectedFunction")]
        public Boolean PageHeaderExample2
        {
            get
            {
                Boolean pageheaderNeed = false;
                var showheader = (SelectedFunction == null) ? true : !SelectedFunction.Key.Equals("3-02");
                if (showheader)
                {

                    
                        pageheaderNeed= false;

                  
                }
                else
                {
                    pageheaderNeed = true;
                }
                return pageheaderNeed;
            }
        }

         /// <summary>
         /// True when no function is selected, when it has no queue yet, or when its queue is
         /// empty; the view uses this to show the drop area instead of the file list.
         /// </summary>
         [DependsOnProperties("SelectedFunction","InputList")]
        public Boolean ShowDragContainer
        {
            get
            {
                var noFiles = true;                

                if (SelectedFunction == null)
                {                    
                        return true;
                }
                else
                {                    
                    var currentFun = InputList.FirstOrDefault((x) => x.Key.Equals(SelectedFunction.Key));
                    if (currentFun != null)
                    {
                        noFiles =  currentFun.InputFiles.Count == 0;
                    }
                  
                }
                return noFiles;
            }
        }
        /// <summary>
        /// Returns a copy of the current queue via ToList, or a new empty list, so callers never
        /// hold the live collection.
        /// </summary>
        [DependsOnProperties("SelectedFunction", "InputList")]
        public List<InputModel> CurrentFiles
        {
            get
            {
                if (SelectedFunction != null)
                {
                    var currentFun = InputList.FirstOrDefault((x) => x.Key.Equals(SelectedFunction.Key));
                    if (currentFun != null)
                        return currentFun.InputFiles.ToList();
                }
                return new System.Collections.Generic.List<InputModel>(0);
            }


        }
         /// <summary>
         /// True only for key 1-01.
         /// </summary>
         [DependsOnProperties("SelectedFunction", "InputList")]
         public bool IsPdfToWord
         {
             get
             {
                 if (SelectedFunction == null)
                     return false;
                 else
                 {
                         return SelectedFunction.Key.Equals("1-01");
                 }
             }
           }
        /// <summary>
        /// Shows a modal message through the "m" service with a single Ok command, reusing the
        /// message view model that CheckVersion also fills.
        /// </summary>
        public void ShowMessageDialog(string msg, string title = "Information")
        {
            
            if (_bnMessageViewModel == null)
                _bnMessageViewModel = new BnMessageViewModel();
            _bnMessageViewModel.msg = msg;
            var cmdOk = new UICommand();
            cmdOk.Caption = "Ok";
            cmdOk.IsCancel = false;
            cmdOk.IsDefault = false;
            cmdOk.Command = new DelegateCommand<System.ComponentModel.CancelEventArgs>(x => this.myExecuteMethod(),
                      x => true);;


            var result = this.MessageDialogService.ShowDialog(
                             dialogCommands: new List<UICommand>() {cmdOk },
                             title: title,
                             viewModel: this._bnMessageViewModel);
        }
        /// <summary>
        /// Returns true unless the returned command is marked IsCancel, so choosing "No" gives
        /// false and "Yes" gives true.
        /// </summary>
        public bool OpenConfirmDialog()
        {
            var cmdOk = new UICommand();
            cmdOk.Caption = "Yes";
            cmdOk.IsCancel = false;
            cmdOk.IsDefault = true;
            cmdOk.Command = new DelegateCommand<System.ComponentModel.CancelEventArgs>(x => this.myExecuteMethod(),
                      x => true);
            var cmdCancel = new UICommand();
            cmdCancel.Caption = "No";
            cmdCancel.IsCancel = true;
            cmdCancel.IsDefault = false;     
            cmdCancel.Id = MessageBoxResult.Cancel;
            var result = this.ConfirmDialogService.ShowDialog(
                             dialogCommands: new List<UICommand>() { cmdOk, cmdCancel },
                             title: "Confirm",
                             viewModel: this._registrationViewModel);
            return !result.IsCancel;
        }

        /// <summary>
        /// Clears the form and shows "Register Now", "Keep Trial" only while the trial is running,
        /// and "Buy Now". Blank fields or a rejected serial number show a message and reopen the
        /// dialog recursively until the user picks another command. Success reloads the user, so
        /// IsVip and the trial values refresh. "Buy Now" opens HomeUrl.
        /// </summary>
        public void OpenRegisterView(bool modal=false)
        {
           
            if (_registrationViewModel == null)
                _registrationViewModel = new RegisterViewModel();
            _registrationViewModel.LicensedTo = "";
            _registrationViewModel.SerialNumber = "";
            var cmdOk = new UICommand();
            cmdOk.Caption = "Register Now";
            cmdOk.IsCancel = false;
            cmdOk.IsDefault = true;
            cmdOk.Command = new DelegateCommand<System.ComponentModel.CancelEventArgs>(x => this.myExecuteMethod(),
                      x => true);
            var cmdOk2 = new UICommand();
            cmdOk2.Caption = "Buy Now";
            cmdOk2.IsCancel = false;
            cmdOk2.IsDefault = false;
            cmdOk2.Command = new DelegateCommand<System.ComponentModel.CancelEventArgs>(x => this.myExecuteMethod(),
                      x => true);
            var cmdCancel = new UICommand();
            cmdCancel.Caption = string.Format("Keep Trial{0}", this.LeftDays);
            cmdCancel.IsCancel = true;
            cmdCancel.IsDefault = false;
            cmdCancel.Id = MessageBoxResult.Cancel;
            List<UICommand> commands = new List<UICommand>();
            commands.Add(cmdOk);
            // Equivalent to not VIP and UsedDays at most 7: a non-VIP user on day 7 sees "Keep
            // Trial", but on day 8 does not.
            if (!(IsVip || UsedDays > 7))
            {
                commands.Add(cmdCancel);
            }
            commands.Add(cmdOk2);
            var result = this.DialogService.ShowDialog(
                             dialogCommands: commands,
                             title: "Registration",
                             viewModel: this._registrationViewModel);
            // Compared by reference against the command objects built above.
            if (result == cmdOk)
            {
                if (string.IsNullOrEmpty(_registrationViewModel.LicensedTo) || string.IsNullOrEmpty(_registrationViewModel.SerialNumber))
                {
                    ShowMessageDialog("Please Enter Serial Number", "Information");
                    OpenRegisterView(false);
                }
                else
                {

                    var success = this._register.SetLicense(_registrationViewModel.LicensedTo, _registrationViewModel.SerialNumber);
                    if (success)
                    {
                        this.ShowMessageDialog("Register successfully!", "Registration");
                        this.GetUser();
                    }
                    else
                    {
                        ShowMessageDialog("Invalid Serial Number", "Information");
                        OpenRegisterView(false);
                    }
                }
            }
            else if(result == cmdOk2)
            {
                System.Diagnostics.Process.Start(this.HomeUrl);
            }


            

        }

  /// <summary>
  /// Shared by every dialog command; it does nothing, so each dialog's outcome comes only from the
  /// command object returned.
  /// </summary>
  private void myExecuteMethod()
  {

  }


        public virtual InputModel CurrentFile { get; set; }

        /// <summary>
        /// Opens the registration dialog.
        /// </summary>
        public void Start2()
        {
            this.OpenRegisterView(true);
        }
        /// <summary>
        /// Starts the selected function's queue. Nothing happens when the queue is missing or
        /// empty, or while any file has a Status between 1 and 99, which counts as in progress.
        /// Errors are cleared and IsProcessing is set before the jobs run on background tasks.
        /// </summary>
        public void Start()
        {
            if (SelectedFunction == null)
                return;

            var currentFun = SelectedFunction.Key;
            var currentInput = InputList.FirstOrDefault(x => x.Key.Equals(currentFun));
            if (currentInput == null || currentInput.InputFiles == null || currentInput.InputFiles.Count == 0)
                return;

            //files still being converted
            if (currentInput.InputFiles.Any(x => x.Status < 100 && x.Status > 0))
                return;

            currentInput.InputFiles.ForEach(x => x.ConvertError = string.Empty);
            if (currentInput.InputFiles.Count == 0)
                return;

            this.IsProcessing = true;

            string targetExt = SelectedFunction.TargetExt;

            // 3-04 and 2-04 combine every queued file into one output; all other keys convert each
            // file separately.
            bool perFile = !currentFun.Equals("3-04") && !currentFun.Equals("2-04");

            if (!perFile)
            {
                //all input files go into one output file
                SolmeRen.Core.Entity.MergeOptions options = new MergeOptions();
                // Base names are joined with underscores and cut to 50 characters. For example,
                // a.png and b.jpg in C:\in under 2-04 give C:\in\a_b.pdf. The first file's folder
                // is used unless a custom output folder applies.
                var fileName = String.Join("_", currentInput.InputFiles.Select(x => Path.GetFileNameWithoutExtension(x.FileName)).ToList());
                string dirName = Path.GetDirectoryName(currentInput.InputFiles.First().FileName);
                string fname = fileName;
                if (fname.Length > 50)
                    fname = fname.Substring(0, 50);

                string targetFname = string.Format("{0}{1}", fname, targetExt);

                if (SelectedOutputType != 0 && !string.IsNullOrWhiteSpace(CustomOutputFolder))
                {
                    dirName = CustomOutputFolder;
                    if (Directory.Exists(CustomOutputFolder) == false)
                        Directory.CreateDirectory(CustomOutputFolder);
                }

                if (dirName != null)
                    currentInput.InputFiles.ForEach(x => x.OutPut = Path.Combine(dirName, targetFname));

                // Every file was given the same OutPut, so the first file's value is the merge
                // target.
                options.InputFiles = currentInput.InputFiles.Select(x => new MergeFile { Input = x.FileName }).ToList();
                options.OutPath = currentInput.InputFiles.First().OutPut;
                // The merge task's progress callback sets the same Status on every file in the
                // queue.
                Task.Factory.StartNew(() => this.DoConvert(currentInput.InputFiles, options, currentFun));
            }
            else
            {
                foreach (var f in currentInput.InputFiles)
                {
                    // Each task captures its own file and option.
                    InputModel f1 = f;
                    // Counted before its task starts, so a job that finishes early cannot drop the
                    // count to zero while later files are still being queued.
                    System.Threading.Interlocked.Increment(ref processingCount);
                    ConvertOption option = new ConvertOption();

                    string dirName = Path.GetDirectoryName(f1.FileName);
                    string fname = Path.GetFileNameWithoutExtension(f1.FileName);
                    string targetFname = string.Format("{0}{1}", fname, targetExt);
                    //html and image output go into a folder of their own
                    if (currentFun.Equals("1-04") || currentFun.Equals("1-06"))
                        targetFname = string.Format("{0}\\{0}{1}", fname, targetExt);

                    if (SelectedOutputType != 0 && !string.IsNullOrWhiteSpace(CustomOutputFolder))
                    {
                        dirName = CustomOutputFolder;
                        if (Directory.Exists(CustomOutputFolder) == false)
                            Directory.CreateDirectory(CustomOutputFolder);
                    }

                    if (dirName != null)
                        f1.OutPut = Path.Combine(dirName, targetFname);
                    // Creates the folder of the output path, which is needed for the per-file
                    // subfolder used by 1-04 and 1-06.
                    Directory.CreateDirectory(Path.GetDirectoryName(f1.OutPut));

                    option.InputFile = f1.FileName;
                    option.OutPath = f1.OutPut;
                    option.PageRange = f1.PageRange;
                    option.Mode = this.SelectedConvertMode;
                    option.action = currentFun;
                    Task.Factory.StartNew(() => this.DoConvert(f1, option));
                }
            }

        }

        /// <summary>
        /// Runs one per-file job on a background task with the converter BnConvertFactory picks for
        /// the option. Each progress value becomes the file's Status; a value outside 0..99, such
        /// as 100 or -1, marks the job finished and decrements the shared counter. IsProcessing is
        /// cleared once that counter is zero or below. The converter is disposed when Convert
        /// returns.
        /// </summary>
        private void DoConvert(InputModel inputFile,ConvertOption o)
        {
            using (var converter = BnConvertFactory.Get(o))
            {

                ProcessUpdater.ProcessUpdatedHandler handler = null;
                handler = (int s) =>
                {
                    inputFile.Status = s;

                    if (!(s < 100 && s >= 0))
                        System.Threading.Interlocked.Decrement(ref this.processingCount);
                    if (this.processingCount <= 0)
                        this.IsProcessing = false;

                    this.RaisePropertyChanged(x => this.CurrentFiles);

                };


                converter.ProcessUpdatedEvent += handler;

                // Setting 10 before Convert makes the file count as in progress, so Start refuses
                // a second run on this queue.
                inputFile.Status = 10;
                converter.Convert(o);
            }

        }

        /// <summary>
        /// Runs the merge job on BnPdfUtils. Every queued file gets the same Status, and
        /// IsProcessing follows the latest status directly, because this path never increments
        /// processingCount.
        /// </summary>
        private void DoConvert(ObservableCollection<InputModel> inputFiles, SolmeRen.Core.Entity.MergeOptions o,string action)
        {
            IsProcessing = true;
            BnPdfUtils pdfUtils = new BnPdfUtils();
            pdfUtils.ProcessUpdatedEvent += new ProcessUpdater.ProcessUpdatedHandler((s) =>
                {
                    inputFiles.ForEach(x => x.Status = s);


                    this.RaisePropertyChanged(x => this.CurrentFiles);
                    if (s < 100 && s >= 0)
                        this.IsProcessing = true;
                    else
                    {
                        this.IsProcessing = false;

                    }

                });



                // 3-04 merges PDFs; the only other key that reaches here is 2-04, which builds a
                // PDF from images.
                if (action.Equals("3-04"))
                    pdfUtils.Merge(o);
                else
                    pdfUtils.ImageToPdf(o);

            
        }
        /// <summary>
        /// Treats missing drop data as an empty list, skips paths already in the current queue, and
        /// leaves extension checks to AddFiles.
        /// </summary>
        public void DropFile(object sender, System.Windows.DragEventArgs e)
        {
             var files = ((string[])e.Data.GetData(System.Windows.DataFormats.FileDrop) ?? new string[0]).ToList();
             var validFiles = files.Where(x => IsNewFile(x)).ToList();
            AddFiles(validFiles);

        }
        /// <summary>
        /// Runs on a background task started by AddFiles. The page count is read only while 3-02 is
        /// selected, and CurrentFiles is raised before the size is filled in.
        /// </summary>
        private void GetInputFileInfo(InputModel input)
        {
            if (this.SelectedFunction.Key.Equals("3-02"))
            {
                input.Pages = AsposeFile.GetPageCount(input.FileName);
            }
            this.RaisePropertyChanged(x => this.CurrentFiles);
            input.Size = AsposeFile.GetFileSize(input.FileName);

        }

        /// <summary>
        /// Compares paths with ==, so the same file given in different letter case counts as new.
        /// </summary>
        private bool IsNewFile(string x)
        {
            var isNew = this.CurrentFiles.All(y => y.FileName != x);
            return isNew;
        }

        /// <summary>
        /// The public way to build this view model; constructing it directly gives a plain instance
        /// without the generated notifications and service support.
        /// </summary>
        public static MainViewModel Create()
        {
            return ViewModelSource.Create(() => new MainViewModel());
        }
    }
}
