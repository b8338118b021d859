/*
 * Tracks working time on a case: a one-second DispatcherTimer drives an hh:mm:ss counter, while
 * start, pause-start and pause-end moments are kept in UTC. All state is static, so every instance
 * and the static callers share one timer, one set of lists and one status history. Pausing stops
 * the timer and records Pending; PlayButton_Click restarts it, closes the pause and records
 * Working; GetWorkTimes derives gross, paused and net time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using LORDALIX.FASD.Base;
using LORDALIX.FASD;
using static FasdDesktopUi.Pages.CasePages.CaseDetailPage;

namespace FasdDesktopUi.Basics.UserControls;

public partial class TimerView : UserControl
{
    private static List<DateTime> startTimes = new();
    private static List<DateTime> endTimes = new();
    /// <summary>
    /// Pause starts and ends are paired by index in GetWorkTimes, so the i-th end belongs to the
    /// i-th start.
    /// </summary>
    private static List<DateTime> pausedTimesStart = new();
    private static List<DateTime> pausedTimesEnd = new(); 
    /// <summary>
    /// Status changes with UTC timestamps, Pending on pause and Working on resume; ResetTimer
    /// clears them.
    /// </summary>
    public static List<cF4SDCaseTime> caseTimes = new List<cF4SDCaseTime>();
    
    private static Dictionary<string, object> finalWorkingTimes = [];
    private static DispatcherTimer timer;
    /// <summary>
    /// The slim and the details page each hold a TimerView; the one timer shows its count in all.
    /// </summary>
    private static readonly List<TimerView> views = new();
    /// <summary>
    /// Counts timer ticks rather than wall-clock time, so it stops growing while the timer is
    /// stopped.
    /// </summary>
    private static TimeSpan elapsedTime;
    private static TimeSpan pauseDuration;
    private static TimeSpan totalPausedTime = TimeSpan.Zero;

    public TimerView()
    {
        InitializeComponent();
    }

    public static void ResetTimer()
    {

        startTimes.Clear();
        endTimes.Clear();
        pausedTimesEnd.Clear();
        pausedTimesStart.Clear();
        finalWorkingTimes.Clear();
        TimerView.elapsedTime = TimeSpan.Zero;
        caseTimes.Clear();
        // When no timer exists yet, only the start moment is recorded.
        TimerView.StartTimer();
    }

    public static void StartTimer()
    {
        try
        {
            startTimes?.Add(DateTime.UtcNow);
            timer?.Start();
        }
        catch (Exception ex) { LORDALIX.Logging.cLogManager.LogException(ex); }
    }

    public void StopTimer()
    {
        try
        {
            endTimes?.Add(DateTime.UtcNow);
            timer?.Stop();
            UpdateTimerControl();
        }
        catch (Exception ex) { LORDALIX.Logging.cLogManager.LogException(ex); }
    }

    private void UserControl_Initialized(object sender, EventArgs e)
    {
        try
        {
            // Reset runs before the timer is created, so the shared lists and the counter start
            // empty for each new view.
            ResetTimer();
            views.Add(this);
            // The shared timer is made once, by the first view, and this constructor also starts
            // it; each tick counts one second and updates the text of every view.
            TimerView.timer ??= new DispatcherTimer(
                interval: TimeSpan.FromSeconds(1),
                priority: DispatcherPriority.Loaded,
                callback: (s, args) =>
                {
                    try
                    {
                        UpdateTimerControl();
                    }
                    catch
                    {
                    }
                },
                dispatcher: Dispatcher.CurrentDispatcher);
        }
        catch (Exception ex) { LORDALIX.Logging.cLogManager.LogException(ex); }
    }

    private static void UpdateTimerControl()
    {
        try
        {
            // The text shows the count before the increment, so the first tick after a reset shows
            // 00:00:00; the hh format drops whole days.
            foreach (var view in views)
                view.TimerControl.Text = elapsedTime.ToString(@"hh\:mm\:ss");
            elapsedTime = elapsedTime.Add(TimeSpan.FromSeconds(1));
        }
        catch (Exception ex) { LORDALIX.Logging.cLogManager.LogException(ex); }
    }

    public static Dictionary<string, object> GetWorkTimes()
    {
        try
        {
            DateTime localCurrentDate = DateTime.Now.Date;
            string currentDate = localCurrentDate.ToString("d");
            // Throws when no start was recorded; the catch then returns the dictionary from the
            // previous call.
            DateTime startTime = startTimes.First();
            DateTime endTime = DateTime.UtcNow;

            TimeSpan totalTime = TimeSpan.Zero;
            TimeSpan roundedTotalTime = TimeSpan.Zero;

            if (pausedTimesStart.Count == 0)
            {
                totalPausedTime = TimeSpan.Zero;
            }

            if (pausedTimesStart.Count > 0)
            {
                totalPausedTime = TimeSpan.Zero;
                // Calculate the cumulative duration of the paused time
                for (int i = 0; i < pausedTimesStart.Count; i++)
                {
                    DateTime pStart = pausedTimesStart[i];
                    // A pause that is still open counts up to now.
                    pauseDuration = (i < pausedTimesEnd.Count ? pausedTimesEnd[i] : endTime) - pStart;
                    totalPausedTime += pauseDuration;
                }
            }

            // Calculate total working time without the paused time

            totalTime = endTime - startTime;
            // Example: start 10:00, now 10:30, one pause 10:10 to 10:15 gives gross 30 min, paused
            // 5 min and net 25 min.
            roundedTotalTime = totalTime - totalPausedTime;


            // Net time is a double of seconds (1500 in that example), which PlayButton_Click casts
            // to double?; the other durations stay TimeSpan values.
            finalWorkingTimes = new Dictionary<string, object>
            {
                {"CurrentDate", currentDate },
                {"StartTime", startTimes.First() },
                {"EndTime", endTime },
                {"BruttoWorkingTime",totalTime},
                { "NettoWorkingTime", roundedTotalTime.TotalSeconds},
                {"TotalPausedTime", totalPausedTime}

            };
        }
        catch (Exception ex) { LORDALIX.Logging.cLogManager.LogException(ex); }

        return finalWorkingTimes;
    }

    public static void PlayButton_Click()
    {
        try
        {
            // Start the timer
            timer?.Start();

            //ADD PAUSED TIME WHEN CICKING ON THE PLAY BUTTON
            pausedTimesEnd?.Add(DateTime.UtcNow);

            caseTimes.Add(new cF4SDCaseTime()
            {
                StatusId = (int)Globals.cF4SDCaseStatus.Working,
                CaseTime = DateTime.UtcNow
            });
           
           // The pause end is added before this call, so the pause that just ended already counts
           // toward paused time.
           var activeTime = GetWorkTimes()["NettoWorkingTime"];

            var arbeitszeit = new cF4SDCaseStatusParameters().ActiveTime = (double?)activeTime;
        }
        catch (Exception ex) { LORDALIX.Logging.cLogManager.LogException(ex); }
    }


    private void PauseButton_Click()
    {
        try
        {
            // Stop the timer
            timer?.Stop();

            //ADD PAUSED TIME WHEN CLICKING ON THE PAUSE BUTTON
            pausedTimesStart?.Add(DateTime.UtcNow);

            caseTimes.Add(new cF4SDCaseTime()
            {
                StatusId = (int)Globals.cF4SDCaseStatus.Pending,
                CaseTime = DateTime.UtcNow
            });

            //Open Pause window
            var pausePage = new Pages.PausePage.PausePage();
            pausePage.CreateAndShow();
        }
        catch (Exception ex) { LORDALIX.Logging.cLogManager.LogException(ex); }
    }

    private void PauseButton_MouseUp(object sender, MouseButtonEventArgs e)
    {
        PauseButton_Click();
    }
}
