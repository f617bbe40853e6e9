using System;
using System.IO;
using System.Threading;
using RalnoVan.Model;

namespace RalnoVan.Controller
{
   /// <summary>
   /// The DataPlayer is tightly coupled to the IncomingData and RecordedData objects.
   /// It is designed to transition those objects between their original design specification,
   /// which is to model what's currently on device, to a design specification of causing
   /// their models to move around as playback control dictates.
   ///
   /// A class diagram of all the related classes can be found in a wiki page titled:
   /// ~/trunk/source/dokuwiki/data/pages/db_player/datadriven_activities_sequence.txt
   ///
   /// A full game of life sequence diagram can be found in the same wiki page named ~/datadriven_activities_sequence.png
   ///
   ///
   /// The design is straight-forward, and uses a publicly callable function, plus a command pattern, to affect state transition
   /// from one command to the next.
   ///
   /// By using a parallel thread of of execution, this entire functionality works continuously with out need for any
   /// looping to cause action to occur.
   /// 
   /// There were several wiki entries created to determine which mechanism worked best:
   /// SingleThreadDataPlaybackDesign.txt
   /// TimedMSTriggerPlayerDesign.txt
   /// TimedMSPeekingDevicePlayer.txt
   /// 
   /// The final design, in use here, is a synthesis of all (3) ideas.
   /// </summary>
   public sealed class DataPlayer : IDisposable
   {
      /// <summary>
      /// Tracks the first usage of DataPlayer
      /// </summary>
      private static int _instanceCount;

      /// <summary>
      /// Singleton instance
      /// </summary>
      private static DataPlayer _instance;

      /// <summary>
      /// DataPlayer provides interface functionality to InComingSweepCollection and
      /// RecordedDataCollection.  The event is a def pass along here.  The state changes
      /// are embedded in the various Commands.
      /// </summary>
      public event EventHandler<CommandChangedEventArgs> CommandChangedEvent;
      
      /// <summary>
      /// My worker thread
      /// </summary>
      private Thread _myCommandThread;

      /// <summary>
      /// Flag identifying playback is in progress from file data, versus from current
      /// device data
      /// </summary>
      private static bool _playingFile;
      
      /// <summary>
      /// The current active command
      /// </summary>
      private Command _myCurrentCommand;

      /// <summary>
      /// Flag identify whether this object has been previous disposed.  This avoids
      /// multiple-disposing of the object.
      /// </summary>
      private bool myDisposedFlag;

      /// <summary>
      /// Interface to whichever recorded data is being played back
      /// </summary>
      private DataWindow myDataWindow;

      /// <summary>
      /// The amount of data to rewind, by-default.
      /// </summary>
      private readonly TimeSpan _myRewindTimeSpan = TimeSpan.FromSeconds(60);

      /// <summary>
      /// An excellent event for resetting the the thread to ensure a quick exit, in response
      /// to a Stop command
      /// </summary>
      private ManualResetEvent myStopEvent;

      /// <summary>
      /// The last time play data was run, used to calculate an elapsed timespan, in order to
      /// match playback to the original data cadence.
      /// </summary>
      private DateTime _myLastTick = DateTime.MinValue;

      /// <summary>
      /// DataPlayer's private constructor assures it can only be instantiated once
      /// </summary>
      DataPlayer()
      {
         this.MyDisposedFlag = false;
         this.MyDataWindow = new DataWindow();
         this.Initialize();
      }

      /// <summary>
      /// Singleton instance accessor method
      /// </summary>
      public static DataPlayer Instance
      {
         get
         {
            {
               // Locking on the type object serializes creation. The counter makes any second
               // construction throw instead of producing two players.
               lock (typeof(DataPlayer))
               {
                  if (null == _instance)
                  {
                     // The counter is raised before construction. If the first constructor throws,
                     // every later access throws the re-entrant exception.
                     _instanceCount++;
                     if (1 < _instanceCount)
                     {
                        throw new Exception(@"Class DataPlayer has become re-entrant!");
                     }
                     _instance = new DataPlayer();
                  }

                  return _instance;
               }
            }
         }
      }

      private void InvokeCommandChangedEvent(PlayerState state)
      {
         // Define a temporary handler (helps us with threading issues if the timing is just right)
         EventHandler<CommandChangedEventArgs> handlerList = CommandChangedEvent;
         // The handler list is copied to a local before the null test, because unsubscribing from
         // another thread could leave the event null in between.
         if (null != handlerList)
         {
            // Notify handlers of "event"
            handlerList(this, new CommandChangedEventArgs(state));
         }
      }
      /// <summary>
      /// Identifies whether this object had already been disposed.  If so, it will
      /// not dispose it twice.
      /// </summary>
      private bool MyDisposedFlag
      {
         get
         {
            return this.myDisposedFlag;
         }

         set
         {
            this.myDisposedFlag = value;
         }
      }

      /// <summary>
      /// Identify the DataWindow object used for playback
      /// </summary>
      public DataWindow MyDataWindow
      {
         get
         {
            return this.myDataWindow;
         }

         set
         {
            this.myDataWindow = value;
         }
      }

      /// <summary>
      /// Private event to cause the worker thread to exit immediately
      /// </summary>
      private ManualResetEvent StopEvent
      {
         get
         {
            return this.myStopEvent;
         }

         set
         {
            this.myStopEvent = value;
         }
      }

      /// <summary>
      /// Gets the last time played data occurred.
      /// </summary>
      private DateTime MyLastTick
      {
         get
         {
            return this._myLastTick;
         }

         set
         {
            this._myLastTick = value;
         }
      }

      /// <summary>
      /// Whether this object is playing file data or not
      /// </summary>
      public bool PlayingFile
      {
         get
         {
            return _playingFile;
         }

         set
         {
            _playingFile = value;
         }
      }

      /// <summary>
      /// The default, or current PlayerState.
      /// </summary>
      public Command MyCurrentCommand
      {
         get
         {
            return this._myCurrentCommand;

         }

         set
         {
            this._myCurrentCommand = value;
            // Every assignment raises CommandChangedEvent synchronously, on whichever thread made
            // the assignment. That includes the worker thread when commands hand off.
            InvokeCommandChangedEvent(this._myCurrentCommand.MyState);
         }
      }

      /// <summary>
      /// Called by the constructor, to fully instantiate member variables
      /// </summary>
      private void Initialize()
      {
         this.StopEvent = new ManualResetEvent(false);

         // The starting mode depends on whether a device is active at construction: live play if
         // one is, file play if not.
         var activeDevice = DeviceManager.Instance.MyActiveDevice;

         // this is a method we use to detect if we're analyzing file data,
         // and if we are, we play files, and not on-device data.
         if (null != activeDevice)
         {
            // a device is detected, we are not analyzing file data
            this.MyCurrentCommand = new PlayToCurrentCommand();
         }
         else
         {
            // no device is detected, we must be analyzing file data
            this.MyCurrentCommand = new PlayFileCommand();
         }
         
         if (null == this._myCommandThread)
         {
            // The worker starts from inside the constructor. Its commands read
            // DataPlayer.Instance, which is only assigned after the constructor returns and takes
            // the same lock.
            this._myCommandThread = new Thread(ThreadFunc);
            this._myCommandThread.Start();
         }
      }

      /// <summary>
      /// Signals to the DataPlayer that it must exit it's thread, clean itself up and become ready for deletion
      /// </summary>
      public void Dispose()
      {
         Console.WriteLine("Disposeing");
         // don't do anything, if this object is currently disposed
         if (this.MyDisposedFlag)
         {
            return;
         }

         // The worker thread gets one second to notice the stop signal before it is aborted.
         this.StopEvent.Set();
         if (!this._myCommandThread.Join(1000))
         {
            this._myCommandThread.Abort();
         }
         this.MyDataWindow.Dispose(); 
         // The event is closed only after the thread has finished, because the wait loop still
         // references it.
         this.StopEvent.Close();
         this.MyDisposedFlag = true;
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Setting Pause will result in the Current command being paused.
      /// To resume, use Play
      /// </summary>
      public void Pause()
      {
         this.MyCurrentCommand = new PauseCommand();
      }

      /// <summary>
      /// Sets the Current command to Play.  Data will play, but  on a
      /// first-in, first-out basis.
      /// </summary>
      public void Play()
      {
         // Play is ignored while already in a Playing state, so the last tick is not reset
         // mid-play.
         if (this.MyCurrentCommand.MyState != PlayerState.Playing)
         {
            this.MyLastTick = DateTime.Now;
            this.MyCurrentCommand = new PlayFileCommand();
         }
      }

      /// <summary>
      /// Sets the Play command to Play live, but also move the 
      /// "current" head of the Recorded Data, if applicable.  Not
      /// all devices support this usage.
      /// </summary>
      public void PlayToCurrent()
      {
         // Only live playback itself is left running; file playback, which is also Playing,
         // switches over.
         if (!(this.MyCurrentCommand is PlayToCurrentCommand))
         {
            this.MyLastTick = DateTime.Now;
            this.MyCurrentCommand = new PlayToCurrentCommand();
         }
      }

      /// <summary>
      /// Sets the Current command to Play Recorded Data from file, ignoring
      /// current devices
      /// </summary>
      public void PlayFile()
      {
         // Only file playback itself is left running; live playback, which is also Playing,
         // switches over.
         if (!(this.MyCurrentCommand is PlayFileCommand))
         {
            this.MyLastTick = DateTime.Now;
            this.MyCurrentCommand = new PlayFileCommand();
         }
      }

      /// <summary>
      /// Sets the Current command to Fast Forward.  While in this state, all call to SpeedUp will
      /// speed up playback.
      /// </summary>
      public void FastForward()
      {
         // The tick is reset on every press, so the next FastForward pass measures time from this
         // call.
         this.MyLastTick = DateTime.Now;
         if (this.MyCurrentCommand.MyState == PlayerState.FastForward)
         {
            ((FastForwardCommand)this.MyCurrentCommand).SpeedUp();
         }
         else
         {
            this.MyCurrentCommand = new FastForwardCommand();
         }
      }
      
      /// <summary>
      /// Sets the Current command to Rewind.
      /// </summary>
      public void Rewind()
      {
         // The command that was current is kept as the handoff, so playback resumes in that mode
         // after the rewind.
         this.MyCurrentCommand = new RewindCommand(this._myRewindTimeSpan, MyCurrentCommand);
      }

      /// <summary>
      /// Used to set the size of the timespan used to display data in a window
      /// </summary>
      /// <param name="span">TimeSpan for viewing</param>
      public void SetTimeSpan(TimeSpan span)
      {
         this.MyCurrentCommand = new SetTimeSpanCommand(span, this.MyCurrentCommand);
      }

      /// <summary>
      /// Sets the Current command to MoveHead and then Play, and changes the head of the data
      /// collected to the given time, and plays that.
      /// </summary>
      /// <param name="headTime">The new head time for the colleciton of data, and where playback should begin</param>
      public void MoveHead(DateTime headTime)
      {
         this.MoveHead(headTime, false);
      }

      /// <summary>
      /// Sets the Current command to MoveHead and then Play, and changes the head of the data
      /// collected to the given time, and plays that.
      /// </summary>
      /// <param name="headTime">The new head time for the colleciton of data, and where playback should begin</param>
      /// <param name="resetTail">Whether to reset the tail of the data collection to the curren head time</param>
      public void MoveHead(DateTime headTime, bool resetTail)
      {
         // default command for next call
         Command upcomingCommand = this.MyCurrentCommand;

         // when change head time is less than Threshold away from now, 
         // (i.e. when we're about to paste devices data), paste it exactly
         var threshold = 3;
         // A target less than 3 seconds in the past, or any time in the future, snaps to now and
         // resumes live play. For example, a target 2 seconds ago becomes now.
         if ((DateTime.Now - headTime).TotalSeconds < threshold)
         {
            upcomingCommand = new PlayToCurrentCommand();
            headTime = DateTime.Now;
         }

         // set the current command to Move head, coupled with the next command to issue onceit completes
         this.MyCurrentCommand = new MoveHeadCommand(headTime, resetTail, upcomingCommand);
      }

      /// <summary>
      /// Called by the worker thread to do work, locates the command to execute on each
      /// pass through the loop, and executes it.
      /// 
      /// Polling is used to "sleep" the thread, and that sleep can be cancelled
      /// by setting StopEvent
      /// </summary>
      private void ThreadFunc()
      {
         var waitHandles = new WaitHandle[] { this.StopEvent };
         while (true)
         {
            // The worker wakes every 400 ms to run the current command. A signaled StopEvent ends
            // the loop at once.
            var waitResult = WaitHandle.WaitAny(waitHandles, 400, false);
            switch (waitResult)
            {
               case WaitHandle.WaitTimeout:
                  // poll, execute command
                  var command = MyCurrentCommand;
                  command.Execute();
                  break;
               default:
                  return;
            }
         }
      }

      /// <summary>
      /// Base class for all concrete Command objects
      /// </summary>
      public abstract class Command
      {
         /// <summary>
         /// Makes all derivations provide a state used in accessing state
         /// </summary>
         public abstract PlayerState MyState { get; }

         /// <summary>
         /// The primary call on the command object, causes it to add/remove data
         /// from the belly of the interface object it "talks" to
         /// </summary>
         public abstract void Execute();
      }

      /// <summary>
      /// Concrete class, handles data fast forwarding
      /// </summary>
      private sealed class FastForwardCommand : Command
      {
         /// <summary>
         /// speed factor
         /// </summary>
         private int _mySpeed;

         /// <summary>
         /// Constructor for FastForwardCommand
         /// </summary>
         public FastForwardCommand()
         {
            // Fast forward starts at twice real time.
            this.MySpeed = 2;
         }

         /// <summary>
         /// Gets/Sets the multiplier used to advance the data to play
         /// </summary>
         public int MySpeed
         {
            get
            {
               return this._mySpeed;
            }

            set
            {
               this._mySpeed = value;
               Console.WriteLine(@"SPEED: {0}", this._mySpeed);
            }
         }

         /// <summary>
         /// PlayerState returned two components that want to know where "playback" is in
         /// response to a given call into DataPlayer.
         /// </summary>
         public override PlayerState MyState
         {
            get
            {
               return PlayerState.FastForward;
            }
         }

         /// <summary>
         /// Increases the speed of playback
         /// </summary>
         public void SpeedUp()
         {
            this.MySpeed *= 2;
         }

         /// <summary>
         /// Called by the thread to execute the command
         /// </summary>
         public override void Execute()
         {
            var curTick = DateTime.Now;

            TimeSpan elapsed;

            if (DataPlayer.Instance.MyLastTick != DateTime.MinValue)
            {
               elapsed = curTick - DataPlayer.Instance.MyLastTick;
            }
            else
            {
               elapsed = TimeSpan.FromSeconds(0);
            }

            DataPlayer.Instance.MyLastTick = curTick;

            var totalElapsed = TimeSpan.FromSeconds(0);

            // The repeated addition amounts to elapsed times MySpeed. For example, 400 ms at speed
            // 4 advances playback by 1.6 s.
            for (var i = 0; i < this.MySpeed; i++)
            {
               totalElapsed += elapsed;
            }

            bool playStatus = false;

            // Note that depending on which type of data is being played, we attempt to play each type.
            // There is a reasonable chance we have multiple interfaces being played at the same time
            // with various data types.
            //
            // The playStatus must be true if either interface succeeds in playing data. 
            if (IncomingNetworkDataCollection.Instance.IsInitialized)
            {
               playStatus = DataPlayer.Instance.MyDataWindow.PlayNetworkFileData(totalElapsed);
            }

            if (IncomingSweepCollection.Instance.IsInitialized)
            {
               // The sweep call is placed first in the OR so it always runs, even when the network
               // call already returned true.
               playStatus = DataPlayer.Instance.MyDataWindow.PlaySweepFileData(totalElapsed) || playStatus;
            }

            // check to see not only for End-of-File condition, but whether both data sources have exhausted
            if (!playStatus)
            {
               // change the current state to Play, which is usually what we want to
               // have happen after pausing at the eof.
               DataPlayer.Instance.MyCurrentCommand = new PlayToCurrentCommand();
            }
         }
      }

      /// <summary>
      /// Concrete class, handles moving the head time
      /// </summary>
      private sealed class MoveHeadCommand : Command
      {
         /// <summary>
         /// The new head time of the data collections
         /// </summary>
         private DateTime myHeadTime;

         /// <summary>
         /// Whether we reset the tail of the data collections to match the new head
         /// </summary>
         private bool myResetTail;

         /// <summary>
         /// The command we "shift" to just as we complete the head shift.
         /// </summary>
         private Command myHandoffCommand;

         /// <summary>
         /// Constructor for MoveHeadCommand
         /// </summary>
         /// <param name="headTime">The new head time for data collections</param>
         /// <param name="resetTailToStartTime">Resets the tail to prior to the new head</param>
         /// <param name="upcomingCommand">The command we shift to after moveing the head</param>
         public MoveHeadCommand(DateTime headTime, bool resetTailToStartTime, Command upcomingCommand)
         {
            this.MyHeadTime = headTime;
            this.MyResetTail = resetTailToStartTime;
            this.MyHandoffCommand = upcomingCommand;
         }

         /// <summary>
         /// Gets/Sets the time to move the head to
         /// </summary>
         private DateTime MyHeadTime
         {
            get
            {
               return this.myHeadTime;
            }

            set
            {
               this.myHeadTime = value;
            }
         }

         /// <summary>
         /// Gets/Sets flag used to reset the tail or not
         /// </summary>
         private bool MyResetTail
         {
            get
            {
               return this.myResetTail;
            }

            set
            {
               this.myResetTail = value;
            }
         }

         /// <summary>
         /// Gets/Sets command that will succeed this one
         /// </summary>
         private Command MyHandoffCommand
         {
            get
            {
               return this.myHandoffCommand;
            }

            set
            {
               this.myHandoffCommand = value;
            }
         }

         /// <summary>
         /// DataPlayer provides state results to interested players
         /// </summary>
         public override PlayerState MyState
         {
            get
            {
               return PlayerState.MovingHead;
            }
         }

         /// <summary>
         /// Called by the thread to execute the command
         /// </summary>
         public override void Execute()
         {
            // only reset the tail, if we're asked to.
            if (this.MyResetTail)
            {
               DataPlayer.Instance.MyDataWindow.ResetTail();
            }

            // If the tail is reset, that happens before the head moves.
            DataPlayer.Instance.MyDataWindow.MoveHead(this.MyHeadTime);
            DataPlayer.Instance.MyLastTick = DateTime.Now;

            // if the current state is MovingHead (in case the state changed to anything else, 
            // don't overwrite it with the following command...)
            if (DataPlayer.Instance.MyCurrentCommand.MyState == PlayerState.MovingHead)
            {
               DataPlayer.Instance.MyCurrentCommand = this.MyHandoffCommand.MyState == PlayerState.None
                                                ? new PlayFileCommand()
                                                : this.MyHandoffCommand;
            }
         }
      }

      /// <summary>
      /// Concrete class, handles pausing playback
      /// </summary>
      private sealed class PauseCommand : Command
      {
         /// <summary>
         /// Simple default Constructor
         /// </summary>
         public PauseCommand()
         {           
         }

         /// <summary>
         /// DataPlayer provides state results to interested players
         /// </summary>
         public override PlayerState MyState
         {
            get
            {
               return PlayerState.Paused;
            }
         }

         /// <summary>
         /// Called by the thread to execute the command
         /// </summary>
         public override void Execute()
         {
         }
      }

      /// <summary>
      /// Concrete class, handles playing recorded data regardless of the state of the
      /// current device.
      /// </summary>
      private sealed class PlayFileCommand : Command
      {
         /// <summary>
         /// Simple default Constructor
         /// </summary>
         public PlayFileCommand()
         {
            // Creating this command, even one that never executes, switches the shared file flag.
            _playingFile = true;
         }

         /// <summary>
         /// DataPlayer provides state results to interested players
         /// </summary>
         public override PlayerState MyState
         {
            get
            {
               return PlayerState.Playing;
            }
         }

         /// <summary>
         /// Called by the thread to execute the command
         /// </summary>
         public override void Execute()
         {
            var curTick = DateTime.Now;

            // try to calculate how much time has elapsed since the last command was issued
            TimeSpan elapsed;
            if (DataPlayer.Instance.MyLastTick != DateTime.MinValue)
            {
               elapsed = curTick - DataPlayer.Instance.MyLastTick;
            }
            else
            {
               elapsed = TimeSpan.FromSeconds(0);
            }

            // Note that depending on which type of data is being played, we attempt to play each type.
            // There is a reasonable chance we have multiple interfaces being played at the same time
            // with various data types.
            if (IncomingSweepCollection.Instance.IsInitialized)
            {
               // The play results are ignored here, so reaching the end of the data never changes
               // the mode.
               var status = DataPlayer.Instance.MyDataWindow.PlaySweepFileData(elapsed);
            }

            if (IncomingNetworkDataCollection.Instance.IsInitialized)
            {
               var status = DataPlayer.Instance.MyDataWindow.PlayNetworkFileData(elapsed);
            }

            DataPlayer.Instance.MyLastTick = curTick;
         }
      }

      /// <summary>
      /// Concrete class, handles Playing the current device, except with respect to the length of
      /// the currently configured timespan for displaying the data to the user.
      /// 
      /// Data is added to RecordedData by attempting to play data at the cadence of occurence.
      /// </summary>
      private sealed class PlayToCurrentCommand : Command
      {
         public PlayToCurrentCommand()
         {
            // Constructing this command clears the shared file flag, as MoveHead does when it
            // snaps to now.
            _playingFile = false;
            Console.WriteLine(@"TIMESPANCOMMAND PlayToCurrent");
         }

         /// <summary>
         /// DataPlayer provides state results to interested players
         /// </summary>
         public override PlayerState MyState
         {
            get
            {
               return PlayerState.Playing;
            }            
         }

         /// <summary>
         /// Called by the thread to execute the command
         /// </summary>
         public override void Execute()
         {
            if (IncomingSweepCollection.Instance.IsInitialized)
            {
               DataPlayer.Instance.MyDataWindow.PlaySweepDeviceData();
            }

            if (IncomingNetworkDataCollection.Instance.IsInitialized)
            {
               var playStatus = DataPlayer.Instance.MyDataWindow.PlayNetworkDeviceData();
            }
         }
      }

      /// <summary>
      /// Concrete class, handles rewinding the RecordedData collections
      /// </summary>
      private sealed class RewindCommand : Command
      {
         /// <summary>
         /// The amount of data to rewind
         /// </summary>
         private TimeSpan myRewindTimeSpan;

         /// <summary>
         /// The command to transition to once rewind completes
         /// </summary>
         private Command myHandoffCommand;

         /// <summary>
         /// Constructor for RewindCommand
         /// </summary>
         /// <param name="rewindTimeSpan">TimeSpan of data to rewind by</param>
         /// <param name="upcomingCommand">The command to transition to after rewind completes</param>
         public RewindCommand(TimeSpan rewindTimeSpan, Command upcomingCommand)
         {
            this.MyRewindTimeSpan = rewindTimeSpan;
            this.MyHandoffCommand = upcomingCommand;
         }

         /// <summary>
         /// Gets/Sets TimeSpan to rewind
         /// </summary>
         private TimeSpan MyRewindTimeSpan
         {
            get
            {
               return this.myRewindTimeSpan;
            }

            set
            {
               this.myRewindTimeSpan = value;
            }
         }

         /// <summary>
         /// Gets/Sets the transition command to trnasition to after the rewind completes
         /// </summary>
         private Command MyHandoffCommand
         {
            get
            {
               return this.myHandoffCommand;
            }

            set
            {
               this.myHandoffCommand = value;
            }
         }

         /// <summary>
         /// DataPlayer provides state results to interested players
         /// </summary>
         public override PlayerState MyState
         {
            get
            {
               return PlayerState.Rewinding;
            }
         }

         /// <summary>
         /// Called by the thread to execute the command
         /// </summary>
         public override void Execute()
         {
            DataPlayer.Instance.MyDataWindow.Rewind(this.MyRewindTimeSpan);
            DataPlayer.Instance.MyLastTick = DateTime.Now;

            // if the current state is Rewinding (in case the state changed to anything else, 
            // don't overwrite it with the following command...)
            if (DataPlayer.Instance.MyCurrentCommand.MyState == PlayerState.Rewinding)
            {
               DataPlayer.Instance.MyCurrentCommand = this.MyHandoffCommand.MyState == PlayerState.None
                                                ? new PlayFileCommand()
                                                : this.MyHandoffCommand;
            }
         }
      }

      /// <summary>
      /// Concrete class, handles changing the length of the timespan used in 
      /// RecordedData to calculate the interval of data to view to the user.
      /// </summary>
      private sealed class SetTimeSpanCommand : Command
      {
         /// <summary>
         /// The new timespan
         /// </summary>
         private TimeSpan myTimeSpan;

         /// <summary>
         /// The command to transition to once updating completes
         /// </summary>
         private Command myHandoffCommand;

         /// <summary>
         /// Constructor for SetTimeSpan command
         /// </summary>
         /// <param name="span">The new timespan</param>
         /// <param name="upcomingCommand">The command to transition to once updating completes</param>
         public SetTimeSpanCommand(TimeSpan span, Command upcomingCommand)
         {
            MyTimeSpan = span;
            MyHandoffCommand = upcomingCommand;
         }

         /// <summary>
         /// Gets/Sets the timespan
         /// </summary>
         private TimeSpan MyTimeSpan
         {
            get
            {
               return this.myTimeSpan;
            }

            set
            {
               this.myTimeSpan = value;
            }
         }

         /// <summary>
         /// Gets/Sets the transition command to trnasition to after the rewind completes
         /// </summary>
         private Command MyHandoffCommand
         {
            get
            {
               return this.myHandoffCommand;
            }

            set
            {
               this.myHandoffCommand = value;
            }
         }

         /// <summary>
         /// DataPlayer provides state results to interested players
         /// </summary>
         public override PlayerState MyState
         {
            get
            {
               return PlayerState.SettingTimeSpan;
            }
         }

         /// <summary>
         /// Called by the thread to execute the command
         /// </summary>
         public override void Execute()
         {
            DataPlayer.Instance.MyDataWindow.SetTimeSpan(MyTimeSpan);

            if (DataPlayer.Instance.MyCurrentCommand.MyState == PlayerState.SettingTimeSpan)
            {
               // Unlike Rewind and MoveHead, a handoff in the None state is installed as it is.
               DataPlayer.Instance.MyCurrentCommand = MyHandoffCommand;
            }            
         }
      }
   }
}
