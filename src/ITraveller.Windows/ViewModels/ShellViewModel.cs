/*
 * Builds the main window's view model: the constructor prepares the repository context, lets MEF
 * fill the two ImportMany collections from exports in this assembly, then creates the thumbnail,
 * image and search view models and adds two view models to ImportedLeftPainViews. IsBusy is true
 * while this setup runs and false when it ends.
 */
using System.Windows;
using Caliburn.Micro;
using ITraveller.Persistance;
using System.Reflection;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using ITraveller.Utils;
using System.Collections.ObjectModel;

namespace ITraveller.Windows.ViewModels
{
    public class ShellViewModel : PropertyChangedBase, IShellView
    {
        #region Properties
        /// <summary>
        /// AllowRecomposition lets MEF update the collection if the catalog's exports change after
        /// composition.
        /// </summary>
        [ImportMany(AllowRecomposition=true)]
        public ObservableCollection<ILeftPainView> ImportedLeftPainViews { get; set; }

        [ImportMany(AllowRecomposition = true)]
        public ObservableCollection<IRightPainView> ImportedRightPainViews { get; set; }

        private object _thumbViewer;
        public object ThumbViewer
        {
            get { return _thumbViewer; }
            set
            {
                _thumbViewer = value;
                NotifyOfPropertyChange(() => ThumbViewer);
            }
        }


        private object _searchViewer;
        public object SearchViewer
        {
            get { return _searchViewer; }
            set
            {
                _searchViewer = value;
                NotifyOfPropertyChange(() => SearchViewer);
            }
        }


        private object _imageViewer;
        public object ImageViewer
        {
            get { return _imageViewer; }
            set
            {
                _imageViewer = value;
                NotifyOfPropertyChange(() => ImageViewer);
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set 
            { 
                _isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        #endregion

        #region Constructors

        public ShellViewModel()
        {
            IsBusy = true;
            IRepository repository = GenericRepository.GetRepositoryInstance();
            // CreateContext runs on the shared repository instance before composition and before
            // any child view model is built.
            repository.CreateContext();
            var catalog = new AssemblyCatalog(Assembly.GetExecutingAssembly());
            var container = new CompositionContainer(catalog);
            // ComposeParts fills this object's ImportMany properties from the catalog; the
            // collections must exist after this call because Add is used on ImportedLeftPainViews
            // below.
            container.ComposeParts(this);

            // The thumbnail view model is given this shell as its constructor argument, so it can
            // refer back to it.
            this.ThumbViewer = new ImageThumbnailViewModel(this);
            // These two are added by hand after composition, next to whatever MEF imported.
            this.ImportedLeftPainViews.Add(new UserSetViewModel());
            this.ImportedLeftPainViews.Add(new ImageMetaDataViewModel());

            this.ImageViewer = new TabControllerViewModel();
            this.SearchViewer = new SearchStringEntryViewModel();

            IsBusy = false;
        }
        #endregion

        

        
    }
}
