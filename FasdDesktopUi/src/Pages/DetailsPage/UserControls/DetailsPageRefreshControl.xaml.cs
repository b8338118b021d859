/*
 * Shows how long ago the data provider last fetched data and lets the user ask for a reload. A
 * DispatcherTimer created in OnInitialized calls UpdateLastDataRequestTime every 15 seconds, which
 * reads LastDataRequest through DataProvider and HealthCardDataHelper and writes a rounded-up age
 * into the label. A left mouse release or a touch on the refresh glyph sets the loading
 * indicator's text and raises RefreshButtonClicked; the reload itself is left to the event's
 * subscribers.
 */
using FasdDesktopUi.Basics;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
    /// <summary>
    /// Interaction logic for DetailsPageRefreshControl.xaml
    /// </summary>
    public partial class DetailsPageRefreshControl : UserControl
    {
        /// <summary>
        /// Backs IsDataIncomplete, which defaults to true until a caller sets it.
        /// </summary>
        public static readonly DependencyProperty IsDataIncompleteProperty =
            DependencyProperty.Register("IsDataIncomplete", typeof(bool), typeof(DetailsPageRefreshControl), new PropertyMetadata(true));

        /// <summary>
        /// Read afresh on every tick, so it can be set or swapped after construction. While it, or
        /// its helper's LastDataRequest, is null the label stays empty.
        /// </summary>
        public cDataProviderBase DataProvider { get ;set ;}

        public bool IsDataIncomplete
        {
            get { return (bool)GetValue(IsDataIncompleteProperty); }
            set { SetValue(IsDataIncompleteProperty, value); }
        }

        DispatcherTimer timer;

        public DetailsPageRefreshControl()
        {
            InitializeComponent();
        }

        ~DetailsPageRefreshControl()
        {
            timer.Stop();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The first tick comes 15 seconds after initialization, so the label stays blank until
            // then unless a caller invokes UpdateLastDataRequestTime directly.
            timer = new DispatcherTimer(TimeSpan.FromSeconds(15), DispatcherPriority.Loaded,
            delegate

            {
              try
              {
                  UpdateLastDataRequestTime();
              }
              catch
              {
              }
            }, Dispatcher.CurrentDispatcher);
            timer.Start();
            Loaded += (s, args) => timer.Start();
            Unloaded += (s, args) => timer.Stop();
        }

        //############################### Methods ####################################
        #region Methods

        public void UpdateLastDataRequestTime() 
        {
            try
            {
                string callrequestText = String.Empty;
                if (DataProvider?.HealthCardDataHelper?.LastDataRequest == null)

                {
                    LastDataRequestTextBlock.Text = callrequestText;
                    return;
                }

                string lastRefreshText = LORDALIX.MultiLanguage.cMultiLanguageSupport.GetItem("DetailsPage.LastRefresh");
                string timeSpanText = String.Empty;
                if (DataProvider?.HealthCardDataHelper?.LastDataRequest != null)

                {

                    // Ages under an hour round up to whole minutes and longer ones to whole hours.
                    // For example, 7 min 20 s gives TotalMinutes 7.33 and "< 8 min", while 1 h 10
                    // min gives TotalHours 1.17 and "< 2 h".
                    TimeSpan lastRequestTimespan = (TimeSpan) (DateTime.Now - (DateTime)DataProvider?.HealthCardDataHelper?.LastDataRequest);

                    if (lastRequestTimespan.TotalHours < 1)
                        timeSpanText = $"< {Math.Ceiling(lastRequestTimespan.TotalMinutes)} min";
                    else
                        timeSpanText = $"< {Math.Ceiling(lastRequestTimespan.TotalHours)} h";

                    // The localized text is used as a format string whose {0} receives the age.
                    callrequestText = String.Format(lastRefreshText, timeSpanText);

                    LastDataRequestTextBlock.Text = callrequestText;
                }
            }
            catch (Exception e) 
            {
                LORDALIX.Logging.cLogManager.LogException(e);
            }
        }

        #endregion
        //############################### Events ####################################
        #region Events



        private void RefreshDetails_Click() 
        {
            // Only the text is set here; the indicator's visibility is not changed by this
            // control.
            LoadingDataIndicatorUc.LoadingText = LORDALIX.MultiLanguage.cMultiLanguageSupport.GetItem("DetailsPage.Refresh");

            RefreshButtonClicked?.Invoke(this, new EventArgs());
        }

        private void RefreshDetailsButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;

            RefreshDetails_Click();
        }

        private void RefreshDetailsButton_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            RefreshDetails_Click();
        }

        #endregion

        //############################### Handler ####################################
        #region Handler

        public event EventHandler RefreshButtonClicked;

        #endregion


    }
}
