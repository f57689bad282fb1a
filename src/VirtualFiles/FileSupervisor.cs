/*
 * Saves dirty files in the background and shows a saving notice or an error icon. It subscribes to
 * the provider's open and delete events to keep one FileTimer per writer. Each frame, when the job
 * worker is idle, it queues a WriteJob for every dirty file whose next allowed write time has
 * passed, then pushes that time forward by the file's delay. Write callbacks record start and end
 * times and a failure flag, and ManageIcons uses these to pick the icon. Flush writes pending jobs
 * and all dirty files at once.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using VirtualFiles;
using Multiplatform;

namespace VirtualFiles
{
	public class FileSupervisor : MonoBehaviour
	{
		// fields
		[SerializeField, Tooltip( "Time between one write and another for files that must be written frequently." )]
		private float shortTimeBetweenWrites = 5;
		[SerializeField, Tooltip( "Time between one write and another for files that don't change as frequently." )]
		private float longTimeBetweenWrites = 30;
		[SerializeField, Tooltip( "Amount of seconds after a write that the notice will keep flickering." )]
		private float noticeDelay = 0.5f;

		// working fields
		private bool lastWriteFailed = false;

		private JobWorker.Worker worker = null;

		/// <summary>
		/// One timer per writer, matched by reference.
		/// </summary>
		private List<FileTimer> files = new List<FileTimer>();
		private object fileWritesLock = new object();

		[SerializeField]
		private UISprite errorIcon = null;
		[SerializeField]
		private UISprite noticeIcon = null;

		private float lastWriteStartTime = 0;
		private float lastWriteEndTime = 0;

		private System.IDisposable onNewFileAvailableDisposer = null;
		private System.IDisposable onFileDeletedDisposer = null;

		// properties
		private JobWorker.Worker Worker
		{
			// Uses a Worker already on this GameObject, or adds one on first access.
			get
			{
				if( this.worker == null )
				{
					this.worker = GetComponent<JobWorker.Worker>();
					if( this.worker == null )
					{
						this.worker = this.gameObject.AddComponent<JobWorker.Worker>();
					}
				}
				return this.worker;
			}
		}

		// unity methods
		private void Start()
		{
			// Subscribes to the singleton provider, building it if needed.
			this.onNewFileAvailableDisposer = VirtualFiles.FileProvider.Instance.OnFileOpened.Subscribe( new SimpleRx.AnonymousObserver<FileMap>( OnNewFileAvailable ) );
			this.onFileDeletedDisposer = VirtualFiles.FileProvider.Instance.OnFileDeleted.Subscribe( new SimpleRx.AnonymousObserver<FileMap>( OnFileDeleted ) );
		}

		/// <summary>
		/// Empties the tracked list and subscribes again, so timers for files that are still open
		/// are dropped.
		/// </summary>
		public void Reset()
		{
			this.files.Clear();
			this.onNewFileAvailableDisposer = FileProvider.Instance.OnFileOpened.Subscribe( new SimpleRx.AnonymousObserver<FileMap>( OnNewFileAvailable ) );
			this.onFileDeletedDisposer = FileProvider.Instance.OnFileDeleted.Subscribe( new SimpleRx.AnonymousObserver<FileMap>( OnFileDeleted ) );
		}

		private void OnDestroy()
		{
			if( this.onNewFileAvailableDisposer != null )
			{
				this.onNewFileAvailableDisposer.Dispose();
				this.onNewFileAvailableDisposer = null;
			}
			if( this.onFileDeletedDisposer != null )
			{
				this.onFileDeletedDisposer.Dispose();
				this.onFileDeletedDisposer = null;
			}
		}

		// internal methods
		private void OnNewFileAvailable( FileMap fileMap )
		{
			// get the correct writes delay
			float writeDelay = GetTimeBetweenWrites( fileMap.Type );

			// Duplicate announcements of one writer are ignored. A new file gets its first write
			// no sooner than one delay after it opened: opened at 100 s with the 5 s short delay
			// gives WriteTime 105.
			if( !Contains( fileMap.File ) )
			{
				this.files.Add( new FileTimer
					{
						File = fileMap.File,
						WriteDelay = writeDelay,
						WriteTime = UnityEngine.Time.realtimeSinceStartup + writeDelay,
					} );
			}
		}

		private void OnFileDeleted( FileMap fileMap )
		{
			// Removes the first timer holding this exact writer, so that file is no longer saved.
			if( Contains( fileMap.File ) )
			{
				for( int i = 0; i < this.files.Count; ++i )
				{
					if( this.files[i].File == fileMap.File )
					{
						this.files.RemoveAt( i );
						return;
					}
				}
			}
		}

		/// <summary>
		/// Unlock files wait the long delay (30 s by default). Every other type, including
		/// Arbitrary, uses the short one (5 s).
		/// </summary>
		private float GetTimeBetweenWrites( DataFile dataFile )
		{
			switch( dataFile )
			{
				case DataFile.Unlock :
					return this.longTimeBetweenWrites;

				default :
					return this.shortTimeBetweenWrites;
			}
		}

		private bool Contains( IFileWriter file )
		{
			for( int i = 0; i < this.files.Count; ++i )
			{
				if( this.files[i].File == file )
				{
					return true;
				}
			}
			return false;
		}

		private bool MustDisplayIcon
		{
			get
			{
				// True while a write is running (the last end is older than the last start) or for
				// noticeDelay seconds after it ended. A write ending at 10.0 s with the 0.5 s
				// default keeps the icon until 10.5 s.
				return this.lastWriteEndTime < this.lastWriteStartTime || UnityEngine.Time.realtimeSinceStartup < this.lastWriteEndTime + this.noticeDelay;
			}
		}

		private void Update()
		{
			// New writes are queued only when the worker has no jobs left, so batches from this
			// check never overlap.
			if( !Worker.HasJobsPending )
			{
				CheckFilesToWrite();
			}
			ManageIcons();
		}

		private void ManageIcons()
		{
			// After a failure, the error icon replaces the notice. It stays until a later write
			// succeeds and WriteEnded clears the flag.
			if( this.lastWriteFailed )
			{
				if( this.noticeIcon.gameObject.activeSelf )
				{
					DisableIcon();
				}
				if( !this.errorIcon.gameObject.activeSelf )
				{
					EnableErrorIcon();
				}
			}
			else
			{
				if( this.errorIcon.gameObject.activeSelf )
				{
					DisableErrorIcon();
				}
				if( !this.noticeIcon.gameObject.activeSelf )
				{
					// The notice shows while jobs are pending or a write ended recently, and hides
					// once neither holds. Icons are toggled only when their state has to change.
					if( this.Worker.HasJobsPending || MustDisplayIcon )
					{
						EnableIcon();
					}
				}
				else if( !this.Worker.HasJobsPending && !MustDisplayIcon )
				{
					DisableIcon();
				}
			}
		}

		public void Flush()
		{
			// Runs queued jobs now, then writes every dirty file directly, whatever its timer
			// says.
			if( this.Worker.HasJobsPending )
			{
				this.Worker.FlushJobs();
			}
			FlushFiles();
		}

		public void Dispose()
		{
			if( this.onNewFileAvailableDisposer != null )
			{
				this.onNewFileAvailableDisposer.Dispose();
				this.onNewFileAvailableDisposer = null;
			}
			// Destroying the GameObject also triggers OnDestroy, which disposes the remaining
			// subscription.
			GameObject.Destroy( this.gameObject );
		}

		// auxiliar methods
		private void CheckFilesToWrite()
		{
			// When the platform cannot save, nothing is written and dirty files wait for a later
			// frame.
			if( !Platform.Current.CanSave )
			{
				return;
			}

			// Deferred query: a file qualifies when it is dirty and past its WriteTime.
			var filesThatNeedUpdating = this.files.Where( f => f.File.IsDirty && f.WriteTime < Time.realtimeSinceStartup );

			this.WriteFiles( filesThatNeedUpdating.Select( f => f.File ) );

			foreach( var file in filesThatNeedUpdating )
			{
				// The query is evaluated again here, and each file still matching gets its next
				// allowed write one delay ahead. Written at 106 s with a 5 s delay, it can be
				// written again from 111 s.
				file.WriteTime = UnityEngine.Time.realtimeSinceStartup + file.WriteDelay;
			}
		}

		private void FlushFiles()
		{
			if( !Platform.Current.CanSave )
			{
				return;
			}

			var filesThatNeedUpdating = this.files.Where( f => f.File.IsDirty );

			foreach( var file in filesThatNeedUpdating )
			{
				// Each file is saved on the calling thread, bypassing the worker. A failure sets
				// the error flag.
				this.lastWriteStartTime = Time.realtimeSinceStartup;
				WriteBegun( file.File );
				file.WriteTime = UnityEngine.Time.realtimeSinceStartup + file.WriteDelay;
				file.File.SaveContents( () => WriteEnded( file.File ), () => { this.lastWriteFailed = true; } );
			}
		}

		private void WriteFiles( IEnumerable<IFileWriter> files )
		{
			JobWorker.JobsQueue queue = new JobWorker.JobsQueue();
			foreach( var file in files )
			{
				queue.Enqueue( new WriteJob( file, WriteBegun, WriteEnded, WriteFailed ) );
			}
			// An empty batch queues nothing and leaves the notice timing untouched.
			if( queue.PendingJobs > 0 )
			{
				this.lastWriteStartTime = Time.realtimeSinceStartup;
				Worker.AddJobsQueue( queue );
			}
		}

		#region Icons' handling

		private void EnableErrorIcon()
		{
			this.errorIcon.gameObject.SetActive( true );
		}

		private void DisableErrorIcon()
		{
			this.errorIcon.gameObject.SetActive( false );
		}

		private void EnableIcon()
		{
			this.noticeIcon.gameObject.SetActive( true );
		}

		private void DisableIcon()
		{
			this.noticeIcon.gameObject.SetActive( false );
		}

		#endregion

		#region Operation's events

		private void WriteBegun( IFileWriter file )
		{
			this.lastWriteStartTime = UnityEngine.Time.realtimeSinceStartup;
		}

		private void WriteEnded( IFileWriter file )
		{
			this.lastWriteEndTime = UnityEngine.Time.realtimeSinceStartup;
			this.lastWriteFailed = false;
		}

		/// <summary>
		/// Marks the failure for ManageIcons and delays this file's retry by its own WriteDelay. A
		/// StandardFile stays dirty after a failed save, so CheckFilesToWrite picks it up again
		/// once that time passes.
		/// </summary>
		private void WriteFailed( IFileWriter file )
		{
			this.lastWriteEndTime = UnityEngine.Time.realtimeSinceStartup;
			this.lastWriteFailed = true;
			for( int i = 0; i < this.files.Count; ++i )
			{
				if( this.files[i].File == file )
				{
					this.files[i].WriteTime = UnityEngine.Time.realtimeSinceStartup + this.files[i].WriteDelay;
				}
			}
		}

		#endregion

		/// <summary>
		/// Per-file schedule. WriteTime is the earliest realtimeSinceStartup at which the file may
		/// be written again; WriteDelay is the gap added after each write.
		/// </summary>
		private class FileTimer
		{
			public float WriteDelay { get; set; }
			public float WriteTime { get; set; }
			public IFileWriter File { get; set; }
		}

		/// <summary>
		/// Job wrapping one SaveContents call. It finishes when either callback fires, which for
		/// StandardFile happens before Begin returns; Step only reports Finished.
		/// </summary>
		private class WriteJob : JobWorker.IJob
		{
			// fields
			private IFileWriter file = null;
			private System.Action<IFileWriter> onBegun = null;
			private System.Action<IFileWriter> onComplete = null;
			private System.Action<IFileWriter> onError = null;

			// working fields
			private bool finished = false;
			private bool hasStarted = false;

			// constructor
			public WriteJob( IFileWriter file, System.Action<IFileWriter> onBegun, System.Action<IFileWriter> onComplete, System.Action<IFileWriter> onError )
			{
				this.file = file;
				this.onBegun = onBegun;
				this.onComplete = onComplete;
				this.onError = onError;
			}

			// methods
			public void Begin()
			{
				this.hasStarted = true;
				this.onBegun.Invoke( this.file );
				this.file.SaveContents( OnComplete, OnError );
			}

		    private void OnComplete()
			{
				this.finished = true;
				this.onComplete( this.file );
			}

			private void OnError()
			{
				this.finished = true;
				this.onError( this.file );
			}

			public bool Step()
			{
				return this.Finished;
			}

			public bool Finished
			{
				get
				{
					return this.finished;
				}
			}
		}
	}
}
