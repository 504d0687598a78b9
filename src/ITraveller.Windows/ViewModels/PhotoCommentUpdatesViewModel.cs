/*
 * Collects newly arrived photo comments for display. Each NewCommentsAdded message from the shared
 * event aggregator has its comments appended to NewComments one at a time, with a thumbnail loaded
 * for any comment tied to a local photo. The list is emptied whenever the screen is asked whether
 * it can close, so each opening starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Caliburn.Micro;
using ITraveller.Domain;
using ITraveller.Windows.Messages;

namespace ITraveller.Windows.ViewModels
{
    public class PhotoCommentUpdatesViewModel : Screen,IHandle<NewCommentsAdded>
    {
        #region Constructor
        public PhotoCommentUpdatesViewModel()
        {
            EventAggregatorContainer.EventAggregator.Subscribe(this);
            NewComments = new ObservableCollection<UserPhotoComment>();
        }

        /// <summary>
        /// Clears on every close request, before deferring to the base screen's decision.
        /// </summary>
        public override void CanClose(Action<bool> callback)
        {
            NewComments.Clear();
            base.CanClose(callback);
        }
        #endregion

        #region Properties

        public ObservableCollection<UserPhotoComment> NewComments
        {
            get;
            set;
        }
        #endregion

        #region IHandle<NewCommentsAdded> Members

        public void Handle(NewCommentsAdded message)
        {
            LoadUpdatesToCollection(message.GetNewComments());
        }

        #endregion

        private void LoadUpdatesToCollection(List<UserPhotoComment> comments)
        {
            var items = comments.ToObservable();
            items.Subscribe(c=>
            {
                // Each comment is added through Dispatcher.Invoke at Background priority on the
                // current thread's dispatcher.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action<UserPhotoComment>(AddToCollection), c);
            });
        }
        private void AddToCollection(UserPhotoComment comment)
        {
            // A comment without a local photo is added as it is, with no thumbnail.
            if (comment.LocalPhoto != null)
            {
                comment = comment.LoadThumbnailImage();
            }
            NewComments.Add(comment);
        }
    }

}
