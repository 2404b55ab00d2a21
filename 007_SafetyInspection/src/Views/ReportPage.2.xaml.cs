/*
 * Each new report page creates a safety report, saves it to the database and registers it with
 * IReportsManager, then wires the preview button to render that report as a PDF.
 */
using System;
using SafetyInspection.Helpers;
using SafetyReports.Helpers.Utilities;
using SafetyReports.Managers;
using SafetyReports.Models;
using SafetyReports.Services;
using Sri.Xamarin.Controls;
using SriHelpers.PDF;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
	public partial class ReportPage : ContentPage, IHasScrollView
	{
		public ScrollView ScrollView => ReportView;

		public ReportPage()
		{
			InitializeComponent();

			SafetyReport safetyReport = MainInstances.SafetyReportManager.CreateAndSaveSafetyReportInDatabase();
			IReportsManager.CreateNewSafetyReport(safetyReport);

			// The lambda reads ActiveSafetyReport when tapped, not the local report, so the
			// preview shows whichever report is active at that moment.
			BtnPreviewReport.Command = new Command(async () => await ExportHelper.CreatePDFFromHtmlRendered("#javascript-header", IReportsManager.ActiveSafetyReport.SafetyReportId.ToString()));
		}
	}
}
