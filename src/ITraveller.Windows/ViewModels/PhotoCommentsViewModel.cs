/*
 * Holds user comments for one photo at a time: PhotoCommentsRequested and ThumbnailImageChanged
 * messages from the shared event aggregator both clear the collection and start loading comments
 * for the photo the message carries, awaiting UserCommentService and adding the results one by
 * one.
 */
using System.Collections.ObjectModel;
using Caliburn.Micro;
using ITraveller.Domain;
using ITraveller.Windows.Messages;
using ITraveller.ApplicationLogic;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace ITraveller.Windows.ViewModels
{
    public class PhotoCommentsViewModel : Screen, IHandle<PhotoCommentsRequested>, IHandle<ThumbnailImageChanged>
    {
        #region Properties

        public ObservableCollection<UserPhotoComment> PhotoComments { get; set; }

        #endregion
        #region Construtors

        public PhotoCommentsViewModel()
        {
            EventAggregatorContainer.EventAggregator.Subscribe(this);
            this.PhotoComments = new ObservableCollection<UserPhotoComment>();
            
        }
        #endregion

        #region Methods

        public async void LoadPhotoComments(Photo photo)
        {
            UserCommentService service = new UserCommentService();
            List<UserPhotoComment> photoCommentList = await service.GetAllPhotoComments(photo);
            // The list is replayed through Rx so each comment is added individually, and the
            // ObservableCollection raises one change per item.
            var photoCommentsArray = photoCommentList.ToObservable();
            photoCommentsArray.Subscribe(c => PhotoComments.Add(c));
        }
        #endregion

        public void Handle(PhotoCommentsRequested message)
        {
            // Clearing first makes a new request replace the earlier comments instead of appending
            // to them.
            this.PhotoComments.Clear();
            this.LoadPhotoComments(message.GetPreviewPhoto());
        }

        public void Handle(ThumbnailImageChanged message)
        {
            this.PhotoComments.Clear();
            this.LoadPhotoComments(message.GetCurrentPhoto());
        }
    }
}
