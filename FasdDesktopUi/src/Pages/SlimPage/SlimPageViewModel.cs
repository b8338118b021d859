/*
 * Holds the bindable state of the slim page and raises a change notification from every setter so
 * bound views refresh. InitializeProperties fills the case data from one cSlimPageData in a single
 * call. The zoom setter writes each value it accepts to cFasdCockpitConfig. The constructor
 * subscribes to that config's settings event, so zoom changes made elsewhere come back through the
 * same setter.
 */
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Pages.SlimPage.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FasdDesktopUi.Pages.SlimPage
{
    public class SlimPageViewModel : BaseViewModel
    {
        private int zoomInPercent;
        private List<cHeadingDataModel> headingData;
        private List<List<cWidgetValueModel>> widgetData;
        private List<cMenuDataBase> menuBarData;
        private List<cSlimPageDataHistoryModel> dataHistoryList;

        public cDataProviderBase DataProvider { get; set; }
        /// <summary>
        /// Out-of-range values are clamped before storing, so 300 becomes 250 and 20 becomes 50.
        /// The clamped value is also what goes to the config, and the notification fires on every
        /// set, even when the value is unchanged.
        /// </summary>
        public int ZoomInPercent
        {
            get
            {
                return zoomInPercent;
            }
            set
            {
                if (value < 50)
                {
                    value = 50;
                }
                else if (value > 250)
                {
                    value = 250;
                }

                zoomInPercent = value;
                cFasdCockpitConfig.Instance.SetUiSettings(enumUiSettingType.SlimPageZoom, value, true);
                OnPropertyChanged();
            }
        }
        public List<cHeadingDataModel> HeadingData
        {
            get
            {
                return headingData;
            }
            set
            {
                headingData = value;
                OnPropertyChanged();
            }
        }

        public List<List<cWidgetValueModel>> WidgetData
        {
            get
            {
                return widgetData;
            }
            set
            {
                widgetData = value;
                OnPropertyChanged();
            }
        }

        public List<cMenuDataBase> MenuBarData
        {
            get
            {
                return menuBarData;
            }
            set
            {
                menuBarData = value;
                OnPropertyChanged();
                // MenuDrawerData has no backing field and is computed from MenuBarData, so
                // bindings to it refresh only because of this extra notification.
                OnPropertyChanged("MenuDrawerData");
            }
        }

        /// <summary>
        /// Builds a new list on each read with only the entries whose IconPositionIndex is
        /// negative, so indexes -1, 0 and 2 leave just the -1 entry. A null MenuBarData gives an
        /// empty list, never null.
        /// </summary>
        public List<cMenuDataBase> MenuDrawerData
        {
            get
            {
                if (MenuBarData != null)
                {
                    return MenuBarData.Where(x => x.IconPositionIndex < 0).ToList();
                }

                return new List<cMenuDataBase>();
            }
        }

        public List<cSlimPageDataHistoryModel> DataHistoryList
        {
            get
            {
                return dataHistoryList;
            }
            set
            {
                dataHistoryList = value;
                OnPropertyChanged();
            }
        }

        public SlimPageViewModel()
        {
            cFasdCockpitConfig.Instance.UiSettingsChanged += CockpitConfig_UiSettingsChanged;
        }

        private void CockpitConfig_UiSettingsChanged(object sender, EventArgs e)
        {
            // Going through the setter clamps the config value again.
            ZoomInPercent = cFasdCockpitConfig.Instance.SlimPageZoom;
        }

        /// <summary>
        /// slimPageData must not be null, and the lists are assigned by reference, not copied.
        /// </summary>
        public void InitializeProperties(cSlimPageData slimPageData)
        {
            DataProvider = slimPageData.DataProvider;
            HeadingData = slimPageData.HeadingData;
            WidgetData = slimPageData.WidgetData;
            DataHistoryList = slimPageData.DataHistoryList;
            MenuBarData = slimPageData.MenuBarData;
        }
    }
}
