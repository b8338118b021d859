/*
 * Holds the details page's bindable state and fills it from two data objects: SetGeometryValues
 * copies the layout counts, and SetPropertyValues copies the provider, headings, widget values,
 * history tables, refresh age and menu entries. Every setter raises a change notification under
 * its own property name. The zoom level is clamped and written into the shared cockpit config, and
 * the config's settings-changed event feeds the stored zoom back in. The drawer list is not stored
 * but derived from the menu bar entries on each read.
 */
using LORDALIX.Logging;
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Pages.DetailsPage.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FasdDesktopUi.Pages.DetailsPage.ViewModels
{
    public class DetailsPageViewModel : BaseViewModel
    {
        public cDataProviderBase DataProvider { get; set; }

        /// <summary>
        /// Starts at zero until SetPropertyValues supplies a count.
        /// </summary>
        private int shownValueColumnsCount = 0;

        private int zoomInPercent;
        public int ZoomInPercent
        {
            get { return zoomInPercent; }
            set
            {
                // Clamps to the range 50 to 250, so 300 becomes 250 and 20 becomes 50 before
                // anything is stored.
                if (value < 50)
                    value = 50;
                else if (value > 250)
                    value = 250;

                zoomInPercent = value;
                // Persists the clamped value, so the saved setting stays within the range the
                // setter allows.
                cFasdCockpitConfig.Instance.SetUiSettings(enumUiSettingType.DetailsPageZoom, value, true);
                OnPropertyChanged("ZoomInPercent");
            }
        }
        
        private string pageTitle;
        public string PageTitle
        {
            get { return pageTitle; }
            set
            {
                pageTitle = value;
                OnPropertyChanged("PageTitle");
            }
        }

        private List<cHeadingDataModel> headingData;
        public List<cHeadingDataModel> HeadingData
        {
            get { return headingData; }
            set
            {
                headingData = value;
                OnPropertyChanged("HeadingData");
            }
        }

        private List<List<cWidgetValueModel>> widgetDataList;
        public List<List<cWidgetValueModel>> WidgetDataList
        {
            get { return widgetDataList; }
            set
            {
                widgetDataList = value;
                OnPropertyChanged("WidgetDataList");
            }
        }

        private List<DetailsPageWidgetGeometryModel> widgetGeometryList;
        public List<DetailsPageWidgetGeometryModel> WidgetGeometryList
        {
            get { return widgetGeometryList; }
            set
            {
                widgetGeometryList = value;
                OnPropertyChanged("WidgetGeometryList");
            }
        }

        private TimeSpan timeSinceLastRefresh;
        public TimeSpan TimeSinceLastRefresh
        {
            get { return timeSinceLastRefresh; }
            set
            {
                timeSinceLastRefresh = value;
                OnPropertyChanged("TimeSinceLastRefresh");
            }
        }

        private DetailsPageDataHistoryCollectionGeometryModel detailsGeometry;
        public DetailsPageDataHistoryCollectionGeometryModel DetailsGeometry
        {
            get { return detailsGeometry; }
            set
            {
                detailsGeometry = value;
                OnPropertyChanged("DetailsGeometry");
            }
        }

        private List<cDetailsPageDataHistoryDataModel> detailsDataList;
        public List<cDetailsPageDataHistoryDataModel> DetailsDataList
        {
            get { return detailsDataList; }
            set
            {
                detailsDataList = value;
                OnPropertyChanged("DetailsDataList");
            }
        }

        public int ShownValueColumnsCount
        {
            get { return shownValueColumnsCount; }
            set
            {
                shownValueColumnsCount = value;
                OnPropertyChanged("ShownValueColumnsCount");
            }
        }

        private List<cMenuDataBase> menuBarData;
        public List<cMenuDataBase> MenuBarData
        {
            get { return menuBarData; }
            set
            {
                menuBarData = value;
                OnPropertyChanged("MenuBarData");
                // MenuDrawerData has no field of its own, so its notification is raised here to
                // make bindings read it again from the new menu entries.
                OnPropertyChanged("MenuDrawerData");
            }
        }

        public List<cMenuDataBase> MenuDrawerData
        {
            get
            {
                // Drawer entries are the menu items with a negative IconPositionIndex; for indices
                // -1, 0 and 2, only the -1 entry is returned.
                if (MenuBarData != null)
                    return MenuBarData.Where(x => x.IconPositionIndex < 0).ToList();
                
                // Returns an empty list instead of null, so bindings always get a list; each read
                // builds a new list.
                return new List<cMenuDataBase>();
            }
        }

        public DetailsPageViewModel() : base()
        {
            // Subscribes to the config singleton so that zoom changes made elsewhere reach this
            // page.
            cFasdCockpitConfig.Instance.UiSettingsChanged += CockpitConfig_UiSettingsChanged;
        }

        private void CockpitConfig_UiSettingsChanged(object sender, EventArgs e)
        {
            // Goes through the ZoomInPercent setter, so the config value is clamped, written back
            // and announced.
            ZoomInPercent = cFasdCockpitConfig.Instance.DetailsPageZoom;
        }

        public void SetGeometryValues(DetailsPageGeometry geometryValues)
        {
            MethodBase thisMethod = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(thisMethod);
            
            try
            {
                // If geometryValues is null, this line throws, and the catch logs the error while
                // leaving both properties unchanged.
                WidgetGeometryList = geometryValues.WidgetGeometryList;
                DetailsGeometry = geometryValues.DetailsCollectionGeometry;
            }
            catch (Exception ex)
            {
                // With no ToString override on the class, this logs its type name, or an empty
                // text for null.
                cLogManager.LogEntry($"Passed geometry values: {geometryValues}");
                cLogManager.LogException(ex);
            }
            finally
            {
                // Runs whether or not an exception was caught, so the begin and end log entries
                // always pair up.
                cLogManager.LogMethodEnd(thisMethod);
            }
        }

        public void SetPropertyValues(cDetailsPageData propertyValues)
        {
            MethodBase thisMethod = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(thisMethod);
            
            try
            {
                // A null argument throws here, before any property changes; later failures leave
                // the earlier assignments in place.
                DataProvider = propertyValues.DataProvider;

                HeadingData = propertyValues.HeadingData;
                WidgetDataList = propertyValues.WidgetData;
                TimeSinceLastRefresh = propertyValues.TimeSinceLastRefresh;
                ShownValueColumnsCount = propertyValues.ShownValueColumnsCount;
                DetailsDataList = propertyValues.DataHistoryList;
                // Assigned last; its setter also refreshes the drawer list that is derived from
                // these entries.
                MenuBarData = propertyValues.MenuBarData;
            }
            catch (Exception ex)
            {
                cLogManager.LogEntry($"Passed history values: {propertyValues}");
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(thisMethod);
            }
        }
    }
}
