/*
 * Shows a picker page that lists projects for the customer in mCount and lets the user choose one.
 * The constructor reads item-source settings and builds a CustomerOrderClient only when the source
 * type is "SmartStore". Each time the page appears, projects are fetched for
 * mCount.customerNumber, and the one matching mCount.projectNumber is marked selected. Tapping a
 * row writes its name and number back into mCount and leaves the page.
 */
using CheckPoint;
using BrimeRia.Resources.Strings;
using Microsoft.Maui.Controls;
using System;
using System.Collections.ObjectModel;
using Utilities;

namespace BrimeRia
{
    public partial class ProjectLookupPage
    {
        private string mServerIP = "";
        private string mStoreID = "";
        private string mUserName = "";
        private string mPassword = "";
        private string mCompany = "";
        private SettingService mSettings = new SettingService();
        /// <summary>
        /// Defaults to "SmartStore" when the setting is absent, so a client is built unless another
        /// source type is stored.
        /// </summary>
        private string mItemSourceType;
        /// <summary>
        /// Public so callers can share it: the page reads customerNumber and projectNumber and
        /// writes projectName and projectNumber.
        /// </summary>
        public ItemCount mCount = new ItemCount();
        /// <summary>
        /// Stays null for any non-SmartStore source, which makes LoadProjectList show the empty
        /// label.
        /// </summary>
        private CustomerOrderClient mClient;
        private ObservableCollection<ListProject> projects = new ObservableCollection<ListProject>();

        public ProjectLookupPage()
        {
            InitializeComponent();
            mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
            mServerIP = mSettings.getSetting("ItemServerAddress", "");
            mStoreID = mSettings.getSetting("ItemStoreNumber", "");
            mUserName = mSettings.getSetting("ItemUserName", "");
            mPassword = mSettings.getSetting("ItemPassword", "");

            if (mItemSourceType == "SmartStore")
            {
                mCompany = mSettings.getSetting("ItemCompany", "");
                string UserNameRouter = mSettings.getSetting("UserNameForRouter", "");
                string PasswordRouter = mSettings.getSetting("PasswordForRouter", "");
                bool inStoreMode = false;

                // Only the exact string "1" turns on local mode; the default "0" or any other
                // value keeps it off.
                if (mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
                {
                    inStoreMode = true;
                }
                mClient = new CustomerOrderClient(mServerIP, mUserName, mPassword, mStoreID, mCompany, UserNameRouter, PasswordRouter, local: inStoreMode);
            }
        }

        private void ProjectList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clears every flag first so only the tapped row ends up selected.
            foreach (ListProject item in Projects)
            {
                item.IsSelected = false;
            }

            // Projects is the list's ItemsSource, so the tapped row's index points to the same
            // item here.
            ListProject tappedItem = Projects[e.ItemIndex];
            tappedItem.IsSelected = true;

            mCount.projectName = tappedItem.name;
            mCount.projectNumber = tappedItem.number;
            Navigation.PopAsync();
        }

        #region Properties

        public ObservableCollection<ListProject> Projects
        {
            get { return projects; }
        }
        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloads on every appearance so the list follows the current customer and selection
            // in mCount.
            LoadProjectList();
        }

        private async void LoadProjectList()
        {
            Projects.Clear();

            // With no client or a null result, nothing is added and the empty state is shown.
            var projectList = mClient != null ? await mClient.LookupProjects(mCount.customerNumber) : null;
            if (projectList != null)
            {
                foreach (Project project in projectList)
                {
                    ListProject tempItem = new ListProject();
                    tempItem.name = project.name;
                    tempItem.number = project.number;
                    // Pre-marks the current choice, e.g. a stored projectNumber of 12 selects the
                    // project numbered 12.
                    if (tempItem.number == mCount.projectNumber)
                    {
                        tempItem.IsSelected = true;
                    }
                    else
                    {
                        tempItem.IsSelected = false;
                    }
                    Projects.Add(tempItem);
                }
            }

            if (ProjectList != null)
            {
                ProjectList.ItemsSource = Projects;
            }

            if (Projects.Count > 0)
            {
                ProjectList.IsVisible = true;
                EmptyLabel.IsVisible = false;
            }
            else
            {
                ProjectList.IsVisible = false;
                EmptyLabel.IsVisible = true;
            }
        }
    }
}
