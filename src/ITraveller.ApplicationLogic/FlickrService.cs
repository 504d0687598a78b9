#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ITraveller.Domain;
using ITraveller.InternetCommunicator;
using ITraveller.Persistance;
using ITraveller.Utils.Logging;
using ITraveller.Indexer;

#endregion

namespace ITraveller.ApplicationLogic
{
	/// <summary>
	/// Service for the photo-sharing side: sign-in, set and photo sync, upload queue and comments,
	/// all against the repository from GenericRepository.GetRepositoryInstance().
	/// </summary>
	public class FlickrService : IFlickrService
	{
		#region Private Fields

		private ILogger m_logger;
		private FlickrCommunicator m_flickrCommunicator;
		private FlickrConfig m_config;

		#endregion

		#region Constructor

		public FlickrService()
		{
			m_logger = Logger.DefaultLogger;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Creates one communicator lazily and reuses it, so the pending config from
		/// StartAuthentication and later calls share it. Not guarded against two threads calling at
		/// once.
		/// </summary>
		private FlickrCommunicator GetFlickrCommunicator()
		{
			if (m_flickrCommunicator == null)
			{
				m_flickrCommunicator = new FlickrCommunicator();
			}
			return m_flickrCommunicator;
		}

		/// <summary>
		/// Syncs with flickr.
		/// </summary>
		public Task<int> SyncWithFlickr()
		{
			// Runs on a pool thread. The result is 1 when the whole sequence finished and 0 when
			// any step threw; failures are logged, never rethrown to the caller.
			return Task.Factory.StartNew( () => {


				try
				{
					var communicator = GetFlickrCommunicator();
					IRepository repo = GenericRepository.GetRepositoryInstance();
					// Null when sign-in has never been finished; SyncSetList then throws and the
					// task yields 0.
					var auth = repo.GetAll<FlickrConfig>().FirstOrDefault();
					// Order matters: sets pending creation are created remotely first, the local
					// set list is then replaced with the remote one, and only then are queued
					// photos uploaded, so uploads see the new set ids.
					SyncPhoto(auth, communicator, repo);
					SyncSetList(auth, repo, communicator);
					SyncFlickrSets(auth, communicator, repo);
					SyncComments(auth, communicator, repo);
					// Reached only if every step returned; a step that fails logs and rethrows, so
					// a failed sync writes no stamp.
					auth.LastSynced = DateTime.Now.ToString();
					repo.Update(auth);
					return 1;
				}
				catch (Exception ex)
				{
					m_logger.LogInfo("Sync Failed");
					m_logger.LogError(ex);
					return 0;
				}

			});
		}

		/// <summary>
		/// Replaces the local sets, but those still pending creation, with the remote list. A null
		/// config or a failed authentication check throws; errors during the replace are logged and
		/// rethrown.
		/// </summary>
		private void SyncSetList(FlickrConfig config, IRepository repo, FlickrCommunicator communicator)
		{
			if (config == null)
			{
				throw new FlickrNotAunthenticatedException(ResourceStrings.av(1816570437));
			}
			if (communicator.IsFlickrAuthenticated(config))
			{
				try
				{
					var records =
						repo.GetAll<FlickrSet>().Where(set => !set.IsPendingToCreate).ToList();
					// The remote fetch comes before the deletion, so a fetch that fails leaves the
					// local sets as they were.
					var setLists = communicator.GetFlickrSet(config);
					repo.Delete<FlickrSet>(records);
					repo.Add(setLists);
				}
				catch (Exception ex)
				{
					m_logger.LogInfo("SyncSetList - Sync Failed.");
					m_logger.LogError(ex);
					throw;
				}

			}
			else
			{
				throw new FlickrNotAunthenticatedException(ResourceStrings.av(1816570437));
			}
		}

		/// <summary>
		/// For each set flagged pending, uses the first queued photo of that set as its primary
		/// photo and creates the set remotely. Sets with no photo are skipped and stay pending.
		/// </summary>
		private void SyncPhoto(FlickrConfig config, FlickrCommunicator communicator, IRepository repo)
		{
			try
			{
				var setToCreate = repo.Find<FlickrSet>(IsPendingToCreate).ToList();
				for (int i = 0; i < setToCreate.Count; i++)
				{
					var setToCreateId = setToCreate[i].FlickrSetId;
					var primaryPhoto = repo.First<FlickrPhoto>(flickrPhoto => flickrPhoto.FlickrSetId == setToCreateId);
					if (primaryPhoto != null)
					{
						var newSetCreated = new FlickrSetToCreate();
						newSetCreated.SetToCreate = setToCreate[i];
						newSetCreated.SetPrimaryPhoto = primaryPhoto;
						newSetCreated = communicator.CreatePhotoSet(config, newSetCreated);
						// The local set id is passed separately because the returned object
						// carries the new remote id.
						SyncPhotoSets(setToCreateId, newSetCreated, repo);
					}
				}
			}
			catch (Exception ex)
			{
				m_logger.LogInfo("Sync - Sync Failed.");
				m_logger.LogError(ex);
				throw;
			}
		}

		/// <summary>
		/// Writes back the created set and its primary photo, then moves every photo still pointing
		/// at the old local id onto the new id. Example: photos with set id "local-1" become set id
		/// "7215…" after creation.
		/// </summary>
		private void SyncPhotoSets(string oldSetID, FlickrSetToCreate newFlickrSetToCreate, IRepository repo)
		{
			repo.Update(newFlickrSetToCreate.SetToCreate);
			repo.Update(newFlickrSetToCreate.SetPrimaryPhoto);

			var photoListBelongToOldSet = repo.Find<FlickrPhoto>((item) => item.FlickrSetId == oldSetID).ToList();

			for (int i = 0; i < photoListBelongToOldSet.Count; i++)
			{
				photoListBelongToOldSet[i].FlickrSetId = newFlickrSetToCreate.SetToCreate.FlickrSetId;
				repo.Update(photoListBelongToOldSet[i]);
			}
		}

		/// <summary>
		/// Uploads every photo not yet uploaded and saves the state the communicator returns for
		/// each. A null config or a failed authentication check throws; upload errors are logged
		/// and rethrown.
		/// </summary>
		private void SyncFlickrSets(FlickrConfig config, FlickrCommunicator communicator, IRepository repo)
		{
			if (config == null)
			{
				throw new FlickrNotAunthenticatedException(ResourceStrings.av(1816570437));
			}
			if (communicator.IsFlickrAuthenticated(config))
			{
				try
				{
					var flickrPhotos = this.GetAllPhotoMarkedForFlickrUpload();
					flickrPhotos = communicator.UploadPhotoToFlickr(config, flickrPhotos);

					for (int i = 0; i < flickrPhotos.Count; i++)
					{
						repo.Update(flickrPhotos[i]);
					}
				}
				catch (Exception ex)
				{
					m_logger.LogInfo("SyncFlickrSet - Sync Failed.");
					m_logger.LogError(ex);
					throw;
				}


			}
			else
			{
				throw new FlickrNotAunthenticatedException(ResourceStrings.av(1816570437));
			}
		}

		/// <summary>
		/// Not wrapped in a try block: a failure here propagates to SyncWithFlickr and turns the
		/// result into 0.
		/// </summary>
		private void SyncComments(FlickrConfig config, FlickrCommunicator communicator, IRepository repo)
		{
			var userComments = communicator.GetFlickrComments(config);

			UserCommentService userCommentService = new UserCommentService();

			userCommentService.SaveUserComments(userComments);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Creates the flickr set.
		/// </summary>
		/// <param name="newFlickrSet">The new flickr set.</param>
		public void CreateFlickrSet(FlickrSet newFlickrSet)
		{
			IRepository repo = GenericRepository.GetRepositoryInstance();
			repo.Add(newFlickrSet);
		}

		/// <summary>
		/// Gets the flickr set whose upload queue holds the photo.
		/// </summary>
		/// <param name="photo">The photo.</param>
		public FlickrSet IsPhotoInUploadQueue(Photo photo)
		{
			IRepository repo = GenericRepository.GetRepositoryInstance();
			// Only photos still waiting for upload count; photos that are already uploaded give
			// null.
			var matchingPhoto = repo.First<FlickrPhoto>(fPhoto => !fPhoto.IsUploadedToFlickr && fPhoto.FlickredPhoto.ImageID == photo.ImageID);

			if (matchingPhoto != null)
			{
				return repo.First<FlickrSet>(flickrSet => flickrSet.FlickrSetId == matchingPhoto.FlickrSetId);
			}

			return null;
		}

		/// <summary>
		/// Determines whether is authenticated with flickr.
		/// </summary>
		public bool IsAuthenticatedWithFlickr()
		{
			var flickrCom = this.GetFlickrCommunicator();

			IRepository repo = GenericRepository.GetRepositoryInstance();

			var config = repo.GetAll<FlickrConfig>().FirstOrDefault();

			if (config == null)
			{
				return false;
			}

			return flickrCom.IsFlickrAuthenticated(config);
		}

		/// <summary>
		/// Gets all flickr sets.
		/// </summary>
		public Task<List<FlickrSet>> GetAllFlickrSets()
		{
			return Task.Factory.StartNew(GetListOfFlickrSets);
		}

		/// <summary>
		/// Gets all photo marked for flickr upload.
		/// </summary>
		/// <param name="flickrSet">The flickr set.</param>
		public Task<List<FlickrPhoto>> GetAllPhotoMarkedForFlickrUpload(FlickrSet flickrSet)
		{
			return Task.Factory.StartNew(() =>
			{
				var flickrPhotos = this.GetAllPhotoMarkedForFlickrUpload();

				// A queued photo holds its set's id, so it is matched on FlickrSetId.
				flickrPhotos =
					flickrPhotos.Where(photo => photo.FlickrSetId == flickrSet.FlickrSetId).ToList();

				return flickrPhotos;
			});
		}

		/// <summary>
		/// Gets all photo marked for flickr upload.
		/// </summary>
		public List<FlickrPhoto> GetAllPhotoMarkedForFlickrUpload()
		{
			IRepository repo = GenericRepository.GetRepositoryInstance();



			return repo.Find<FlickrPhoto>(IsNotYetUploadedToFlickr).ToList();
		}

		/// <summary>
		/// Removes the flickr photo by photo.
		/// </summary>
		/// <param name="photo">The photo.</param>
		public void RemoveFlickrPhotoByPhoto(Photo photo)
		{
			IRepository repo = GenericRepository.GetRepositoryInstance();
			// Removes only queue entries not yet uploaded; records of uploaded photos stay.
			var photoBelongToCurrentPhoto = repo.Find<FlickrPhoto>(fPhoto => fPhoto.IsUploadedToFlickr == false && fPhoto.FlickredPhoto.ImageID == photo.ImageID).ToList();

			for (int i = 0; i < photoBelongToCurrentPhoto.Count; i++)
			{
				repo.Delete(photoBelongToCurrentPhoto[i]);
			}
		}

		/// <summary>
		/// Saves the upload marked photos.
		/// </summary>
		/// <param name="flickrPhotos">The flickr photos.</param>
		public void SaveUploadMarkedPhotos(List<FlickrPhoto> flickrPhotos)
		{
			try
			{
				// Photos attached to queue entries are collected here and re-indexed together
				// after the loop.
				var listPhotoToBeUpdated = new List<Photo>();
				var repo = GenericRepository.GetRepositoryInstance();

				for (int i = 0; i < flickrPhotos.Count; i++)
				{
					FlickrPhoto fPhoto = null;

					if (flickrPhotos[i].EntityStatus == EntityStatus.Updated)
					{
						// For updates the stored row is loaded and its thumbnail cleared; for
						// other statuses a new object carries only the Id, so Delete looks the
						// stored row up again.
						fPhoto = repo.First<FlickrPhoto>(photo => photo.Id == flickrPhotos[i].Id);
						fPhoto.PhotoThumbNail = null;
					}
					else
					{
						fPhoto = new FlickrPhoto();
						fPhoto.Id = flickrPhotos[i].Id;
					}
					fPhoto.FlickrDescription = flickrPhotos[i].FlickrDescription;
					fPhoto.FlickrPhotoId = flickrPhotos[i].FlickrPhotoId;
					fPhoto.FlickrTitle = flickrPhotos[i].FlickrTitle;
					fPhoto.FlickrSetId = flickrPhotos[i].FlickrSetId;
					fPhoto.IsPublic = flickrPhotos[i].IsPublic;
					// Saving always resets the flag to not uploaded, so every saved entry is
					// queued again.
					fPhoto.IsUploadedToFlickr = false;
					fPhoto.IsNewlyAdded = flickrPhotos[i].IsNewlyAdded;
					fPhoto.EntityStatus = flickrPhotos[i].EntityStatus;

					var flickredPhoto = flickrPhotos[i].FlickredPhoto;
					if (flickredPhoto != null)
					{
						// Image data is cleared before the photo is stored and indexed, which
						// keeps the large buffers out of the persisted entry.
						flickredPhoto.ThumbnailImage = null;
						flickredPhoto.PreviewImage = null;
						fPhoto.FlickredPhoto = flickredPhoto;

						listPhotoToBeUpdated.Add(flickredPhoto);
					}

					if (flickrPhotos[i].EntityStatus == EntityStatus.Updated)
					{
						repo.Update(fPhoto);
					}
					else if (flickrPhotos[i].EntityStatus == EntityStatus.Added)
					{
						repo.Add(fPhoto);
					}
					else if (flickrPhotos[i].EntityStatus == EntityStatus.Deleted)
					{
						var photoToBeDeleted = repo.First<FlickrPhoto>(photo => photo.Id == flickrPhotos[i].Id);
						repo.Delete<FlickrPhoto>(photoToBeDeleted);
					}
				}
				
				// Runs only if every entry saved; an exception in the loop skips indexing and is
				// only logged.
				IndexQueue.Add(listPhotoToBeUpdated);
			}
			catch (Exception ex)
			{
				m_logger.LogInfo("SaveUploadMarkedPhotos - Save Failed.");
				m_logger.LogError(ex);
			}
		}

		#region Authentication

		/// <summary>
		/// Builds a fresh config that is held in m_config until FinishAuthentication completes it.
		/// </summary>
		public void StartAuthentication()
		{
			this.m_config = new FlickrConfig();
			m_config.APIKey = "YOUR_FLICKR_API_KEY";
			m_config.SharedSecret = "YOUR_FLICKR_SHARED_SECRET";
			m_config = this.GetFlickrCommunicator().AuthenticateURL(m_config);
		}

		public void FinishAuthentication()
		{
			try
			{
				this.m_config = this.GetFlickrCommunicator().AuthenticateComplete(this.m_config);

				IRepository repo = GenericRepository.GetRepositoryInstance();

				// The readers take only the first config found, so the new one replaces any earlier
				// ones and keeps their last sync time.
				var oldConfigs = repo.GetAll<FlickrConfig>().ToList();
				this.m_config.LastSynced = oldConfigs.Select(config => config.LastSynced).FirstOrDefault();
				repo.Delete<FlickrConfig>(oldConfigs);
				repo.Add(this.m_config);
			}
			catch (Exception ex)
			{
				m_logger.LogInfo("Authentication Failed.");
				m_logger.LogError(ex);
				throw;
			}


		}

		#endregion

		#endregion

		
		#region privates

		private static bool IsPendingToCreate(FlickrSet flickrSet)
		{
			return flickrSet.IsPendingToCreate;
		}

		private static List<FlickrSet> GetListOfFlickrSets()
		{
			var repo = GenericRepository.GetRepositoryInstance();
			return repo.GetAll<FlickrSet>().ToList();
		}

		private static bool IsNotYetUploadedToFlickr(FlickrPhoto flickrPhoto)
		{
			return !flickrPhoto.IsUploadedToFlickr;
		}

		#endregion
	}
}
