/*
 * Builds one HTML page for a job safety analysis from a topic and its display lists, with every
 * private Add method appending markup to a single StringBuilder in turn. Convert writes the
 * document start, then the header, tasks, PPE and training, chemicals, photos, footer and
 * attendees sections in that fixed order, and then closes the body. Apart from tasks, a section is
 * written only when topic.Sections holds an entry with the matching SectionId, and that entry's
 * ForcePageBreak value of "Y" opens a page-break div. Model text goes through Encode before it
 * enters the markup, and signature and photo files are read from disk and inlined as base64 data
 * URIs, next to three built-in risk icons. The only instance state is the IVariables reference,
 * which supplies the title and the author name.
 */
using SafetyJSA.Models;
using SafetyJSA.ViewModels.Chemical;
using SafetyJSA.ViewModels.Photo;
using SafetyJSA.ViewModels.PPE;
using SafetyJSA.ViewModels.Tasks;
using SafetyJSA.ViewModels.Training;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Xamarin.Essentials;

namespace SafetyJSA.Converters
{
    /// <summary>
    /// The only field is readonly and the rest are constants, so nothing carries over between
    /// calls; each Convert call builds its own StringBuilder.
    /// </summary>
    public class TopicToHtmlConverter
    {
        /// <summary>
        /// Supplies the document title for the header and the full name printed as author in both
        /// header and footer. It is read during rendering, so the page shows whatever values it
        /// holds when Convert runs.
        /// </summary>
        private readonly IVariables _Variables;

        /// <summary>
        /// Risk icons placed as data URIs next to a hazard name. AddTasksSection picks this one
        /// when RiskLetter is "H", the next one for "M", and the low one for any other value.
        /// </summary>
        private const string HighRiskImageBase64 = "iVBORw0KGgoAAAANSUhEUgAAABQAAAAUCAYAAACNiR0NAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsQAAA7EAZUrDhsAAAqOaVRYdFhNTDpjb20uYWRvYmUueG1wAAAAAAA8P3hwYWNrZXQgYmVnaW49Iu+7vyIgaWQ9Ilc1TTBNcENlaGlIenJlU3pOVGN6a2M5ZCI/PiA8eDp4bXBtZXRhIHhtbG5zOng9ImFkb2JlOm5zOm1ldGEvIiB4OnhtcHRrPSJBZG9iZSBYTVAgQ29yZSA1LjYtYzE0MCA3OS4xNjA0NTEsIDIwMTcvMDUvMDYtMDE6MDg6MjEgICAgICAgICI+IDxyZGY6UkRGIHhtbG5zOnJkZj0iaHR0cDovL3d3dy53My5vcmcvMTk5OS8wMi8yMi1yZGYtc3ludGF4LW5zIyI+IDxyZGY6RGVzY3JpcHRpb24gcmRmOmFib3V0PSIiIHhtbG5zOnhtcD0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wLyIgeG1sbnM6cGhvdG9zaG9wPSJodHRwOi8vbnMuYWRvYmUuY29tL3Bob3Rvc2hvcC8xLjAvIiB4bWxuczpkYz0iaHR0cDovL3B1cmwub3JnL2RjL2VsZW1lbnRzLzEuMS8iIHhtbG5zOnhtcE1NPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvbW0vIiB4bWxuczpzdEV2dD0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL3NUeXBlL1Jlc291cmNlRXZlbnQjIiB4bWxuczpzdFJlZj0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL3NUeXBlL1Jlc291cmNlUmVmIyIgeG1sbnM6dGlmZj0iaHR0cDovL25zLmFkb2JlLmNvbS90aWZmLzEuMC8iIHhtbG5zOmV4aWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20vZXhpZi8xLjAvIiB4bXA6Q3JlYXRvclRvb2w9IkFkb2JlIFBob3Rvc2hvcCBDQyAyMDE4IChNYWNpbnRvc2gpIiB4bXA6Q3JlYXRlRGF0ZT0iMjAxOC0xMC0xNVQxMzozNToxMi0wNTowMCIgeG1wOk1ldGFkYXRhRGF0ZT0iMjAxOC0xMC0xNVQxNDo1Mzo0Ny0wNTowMCIgeG1wOk1vZGlmeURhdGU9IjIwMTgtMTAtMTVUMTQ6NTM6NDctMDU6MDAiIHBob3Rvc2hvcDpDb2xvck1vZGU9IjMiIHBob3Rvc2hvcDpJQ0NQcm9maWxlPSJzUkdCIElFQzYxOTY2LTIuMSIgZGM6Zm9ybWF0PSJpbWFnZS9wbmciIHhtcE1NOkluc3RhbmNlSUQ9InhtcC5paWQ6YjM4MDE1NWQtYTg3Zi00NGIzLTk5ODUtYTg3ZjNkY2ZmMjY1IiB4bXBNTTpEb2N1bWVudElEPSJhZG9iZTpkb2NpZDpwaG90b3Nob3A6ZTY1ZTUxODgtZGE1Ny0wZjQwLWI2YTYtOWI1ZjQ0MWI0MjI0IiB4bXBNTTpPcmlnaW5hbERvY3VtZW50SUQ9InhtcC5kaWQ6ODg3YmNlNjEtOWI1Ny00NmY4LWJjMTktNzczYjY0ZjQwNmE3IiB0aWZmOk9yaWVudGF0aW9uPSIxIiB0aWZmOlhSZXNvbHV0aW9uPSI3MjAwMDAvMTAwMDAiIHRpZmY6WVJlc29sdXRpb249IjcyMDAwMC8xMDAwMCIgdGlmZjpSZXNvbHV0aW9uVW5pdD0iMiIgZXhpZjpDb2xvclNwYWNlPSIxIiBleGlmOlBpeGVsWERpbWVuc2lvbj0iNTY3IiBleGlmOlBpeGVsWURpbWVuc2lvbj0iNTY3Ij4gPHBob3Rvc2hvcDpUZXh0TGF5ZXJzPiA8cmRmOkJhZz4gPHJkZjpsaSBwaG90b3Nob3A6TGF5ZXJOYW1lPSJMYXllciAxIiBwaG90b3Nob3A6TGF5ZXJUZXh0PSIiLz4gPHJkZjpsaSBwaG90b3Nob3A6TGF5ZXJOYW1lPSJIIiBwaG90b3Nob3A6TGF5ZXJUZXh0PSJIIi8+IDwvcmRmOkJhZz4gPC9waG90b3Nob3A6VGV4dExheWVycz4gPHhtcE1NOkhpc3Rvcnk+IDxyZGY6U2VxPiA8cmRmOmxpIHN0RXZ0OmFjdGlvbj0iY3JlYXRlZCIgc3RFdnQ6aW5zdGFuY2VJRD0ieG1wLmlpZDo4ODdiY2U2MS05YjU3LTQ2ZjgtYmMxOS03NzNiNjRmNDA2YTciIHN0RXZ0OndoZW49IjIwMTgtMTAtMTVUMTM6MzU6MTItMDU6MDAiIHN0RXZ0OnNvZnR3YXJlQWdlbnQ9IkFkb2JlIFBob3Rvc2hvcCBDQyAyMDE4IChNYWNpbnRvc2gpIi8+IDxyZGY6bGkgc3RFdnQ6YWN0aW9uPSJzYXZlZCIgc3RFdnQ6aW5zdGFuY2VJRD0ieG1wLmlpZDpmNTYwYTMyMS1kMzc4LTQ3ZTgtYTI1OS00OGFhMjdjNWJlMzciIHN0RXZ0OndoZW49IjIwMTgtMTAtMTVUMTQ6NTM6NDctMDU6MDAiIHN0RXZ0OnNvZnR3YXJlQWdlbnQ9IkFkb2JlIFBob3Rvc2hvcCBDQyAyMDE4IChNYWNpbnRvc2gpIiBzdEV2dDpjaGFuZ2VkPSIvIi8+IDxyZGY6bGkgc3RFdnQ6YWN0aW9uPSJjb252ZXJ0ZWQiIHN0RXZ0OnBhcmFtZXRlcnM9ImZyb20gYXBwbGljYXRpb24vdm5kLmFkb2JlLnBob3Rvc2hvcCB0byBpbWFnZS9wbmciLz4gPHJkZjpsaSBzdEV2dDphY3Rpb249ImRlcml2ZWQiIHN0RXZ0OnBhcmFtZXRlcnM9ImNvbnZlcnRlZCBmcm9tIGFwcGxpY2F0aW9uL3ZuZC5hZG9iZS5waG90b3Nob3AgdG8gaW1hZ2UvcG5nIi8+IDxyZGY6bGkgc3RFdnQ6YWN0aW9uPSJzYXZlZCIgc3RFdnQ6aW5zdGFuY2VJRD0ieG1wLmlpZDpiMzgwMTU1ZC1hODdmLTQ0YjMtOTk4NS1hODdmM2RjZmYyNjUiIHN0RXZ0OndoZW49IjIwMTgtMTAtMTVUMTQ6NTM6NDctMDU6MDAiIHN0RXZ0OnNvZnR3YXJlQWdlbnQ9IkFkb2JlIFBob3Rvc2hvcCBDQyAyMDE4IChNYWNpbnRvc2gpIiBzdEV2dDpjaGFuZ2VkPSIvIi8+IDwvcmRmOlNlcT4gPC94bXBNTTpIaXN0b3J5PiA8eG1wTU06RGVyaXZlZEZyb20gc3RSZWY6aW5zdGFuY2VJRD0ieG1wLmlpZDpmNTYwYTMyMS1kMzc4LTQ3ZTgtYTI1OS00OGFhMjdjNWJlMzciIHN0UmVmOmRvY3VtZW50SUQ9InhtcC5kaWQ6ODg3YmNlNjEtOWI1Ny00NmY4LWJjMTktNzczYjY0ZjQwNmE3IiBzdFJlZjpvcmlnaW5hbERvY3VtZW50SUQ9InhtcC5kaWQ6ODg3YmNlNjEtOWI1Ny00NmY4LWJjMTktNzczYjY0ZjQwNmE3Ii8+IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY+IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8+WQoN7gAAAQhJREFUOE+1lTEKAjEQRd8GLRQEKwvxFIKFWAjiBaw9hILtnsDOVjyLlc1WgmewEOy0EpQ1YSYgrmFB44NhZv7A3yFkSZJb2GzgeIRKha94PKDZhNkM8jS1jsSJ6TQ37Pf6mQgcDhiqVe0iYL0MSaJdHIzmIosF7HawWqlgWS5FS1MVioQNez0YDGA0UsEyHIrW76tQJGx4u0m+XiU7LhfJfvaBsKHHbeMvxnisYphyQ3dpz2cJV5dQbphl0GpJbLcqhgkbGh3VapId9bpkP/tA+Ybu7Dy+ftXeyScTf+S/R7dr/+XI/MHQLRsRw/2uZQSsl6HT0S4C7TbyBMzncDr99gQ0GrBe8wSI1ZfxPzrvaAAAAABJRU5ErkJggg==";
        private const string MediumRiskImageBase64 = "iVBORw0KGgoAAAANSUhEUgAAABQAAAAUCAYAAACNiR0NAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsQAAA7EAZUrDhsAAApPaVRYdFhNTDpjb20uYWRvYmUueG1wAAAAAAA8P3hwYWNrZXQgYmVnaW49Iu+7vyIgaWQ9Ilc1TTBNcENlaGlIenJlU3pOVGN6a2M5ZCI/PiA8eDp4bXBtZXRhIHhtbG5zOng9ImFkb2JlOm5zOm1ldGEvIiB4OnhtcHRrPSJBZG9iZSBYTVAgQ29yZSA1LjYtYzE0MCA3OS4xNjA0NTEsIDIwMTcvMDUvMDYtMDE6MDg6MjEgICAgICAgICI+IDxyZGY6UkRGIHhtbG5zOnJkZj0iaHR0cDovL3d3dy53My5vcmcvMTk5OS8wMi8yMi1yZGYtc3ludGF4LW5zIyI+IDxyZGY6RGVzY3JpcHRpb24gcmRmOmFib3V0PSIiIHhtbG5zOnhtcD0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wLyIgeG1sbnM6cGhvdG9zaG9wPSJodHRwOi8vbnMuYWRvYmUuY29tL3Bob3Rvc2hvcC8xLjAvIiB4bWxuczpkYz0iaHR0cDovL3B1cmwub3JnL2RjL2VsZW1lbnRzLzEuMS8iIHhtbG5zOnhtcE1NPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvbW0vIiB4bWxuczpzdEV2dD0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL3NUeXBlL1Jlc291cmNlRXZlbnQjIiB4bWxuczpzdFJlZj0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL3NUeXBlL1Jlc291cmNlUmVmIyIgeG1sbnM6dGlmZj0iaHR0cDovL25zLmFkb2JlLmNvbS90aWZmLzEuMC8iIHhtbG5zOmV4aWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20vZXhpZi8xLjAvIiB4bXA6Q3JlYXRvclRvb2w9IkFkb2JlIFBob3Rvc2hvcCBDQyAyMDE4IChNYWNpbnRvc2gpIiB4bXA6Q3JlYXRlRGF0ZT0iMjAxOC0xMC0xNVQxMzozMjoyNy0wNTowMCIgeG1wOk1ldGFkYXRhRGF0ZT0iMjAxOC0xMC0xNVQxNDo1MjoyMS0wNTowMCIgeG1wOk1vZGlmeURhdGU9IjIwMTgtMTAtMTVUMTQ6NTI6MjEtMDU6MDAiIHBob3Rvc2hvcDpDb2xvck1vZGU9IjMiIHBob3Rvc2hvcDpJQ0NQcm9maWxlPSJzUkdCIElFQzYxOTY2LTIuMSIgZGM6Zm9ybWF0PSJpbWFnZS9wbmciIHhtcE1NOkluc3RhbmNlSUQ9InhtcC5paWQ6YmQzZWI1ODgtNGEyMS00OTBmLThkMTUtYjBjNmZjZjI2NWFjIiB4bXBNTTpEb2N1bWVudElEPSJhZG9iZTpkb2NpZDpwaG90b3Nob3A6NDVhZGVhYjQtNDQzNi0wNDQ5LWI5YTgtMTYxN2Q4NThlZjJkIiB4bXBNTTpPcmlnaW5hbERvY3VtZW50SUQ9InhtcC5kaWQ6MDIxZjNiNjMtZDgyZC00Y2NkLWFhZmEtNDlhOTk2Njk2MDk5IiB0aWZmOk9yaWVudGF0aW9uPSIxIiB0aWZmOlhSZXNvbHV0aW9uPSI3MjAwMDAvMTAwMDAiIHRpZmY6WVJlc29sdXRpb249IjcyMDAwMC8xMDAwMCIgdGlmZjpSZXNvbHV0aW9uVW5pdD0iMiIgZXhpZjpDb2xvclNwYWNlPSIxIiBleGlmOlBpeGVsWERpbWVuc2lvbj0iNTY3IiBleGlmOlBpeGVsWURpbWVuc2lvbj0iNTY3Ij4gPHBob3Rvc2hvcDpUZXh0TGF5ZXJzPiA8cmRmOkJhZz4gPHJkZjpsaSBwaG90b3Nob3A6TGF5ZXJOYW1lPSJNIiBwaG90b3Nob3A6TGF5ZXJUZXh0PSJNIi8+IDwvcmRmOkJhZz4gPC9waG90b3Nob3A6VGV4dExheWVycz4gPHhtcE1NOkhpc3Rvcnk+IDxyZGY6U2VxPiA8cmRmOmxpIHN0RXZ0OmFjdGlvbj0iY3JlYXRlZCIgc3RFdnQ6aW5zdGFuY2VJRD0ieG1wLmlpZDowMjFmM2I2My1kODJkLTRjY2QtYWFmYS00OWE5OTY2OTYwOTkiIHN0RXZ0OndoZW49IjIwMTgtMTAtMTVUMTM6MzI6MjctMDU6MDAiIHN0RXZ0OnNvZnR3YXJlQWdlbnQ9IkFkb2JlIFBob3Rvc2hvcCBDQyAyMDE4IChNYWNpbnRvc2gpIi8+IDxyZGY6bGkgc3RFdnQ6YWN0aW9uPSJzYXZlZCIgc3RFdnQ6aW5zdGFuY2VJRD0ieG1wLmlpZDo1ZWNhNTgwNC03MGM1LTQ5MWQtOTNiMS1jNDQ2ZWFmMTQzOWIiIHN0RXZ0OndoZW49IjIwMTgtMTAtMTVUMTQ6NTI6MjEtMDU6MDAiIHN0RXZ0OnNvZnR3YXJlQWdlbnQ9IkFkb2JlIFBob3Rvc2hvcCBDQyAyMDE4IChNYWNpbnRvc2gpIiBzdEV2dDpjaGFuZ2VkPSIvIi8+IDxyZGY6bGkgc3RFdnQ6YWN0aW9uPSJjb252ZXJ0ZWQiIHN0RXZ0OnBhcmFtZXRlcnM9ImZyb20gYXBwbGljYXRpb24vdm5kLmFkb2JlLnBob3Rvc2hvcCB0byBpbWFnZS9wbmciLz4gPHJkZjpsaSBzdEV2dDphY3Rpb249ImRlcml2ZWQiIHN0RXZ0OnBhcmFtZXRlcnM9ImNvbnZlcnRlZCBmcm9tIGFwcGxpY2F0aW9uL3ZuZC5hZG9iZS5waG90b3Nob3AgdG8gaW1hZ2UvcG5nIi8+IDxyZGY6bGkgc3RFdnQ6YWN0aW9uPSJzYXZlZCIgc3RFdnQ6aW5zdGFuY2VJRD0ieG1wLmlpZDpiZDNlYjU4OC00YTIxLTQ5MGYtOGQxNS1iMGM2ZmNmMjY1YWMiIHN0RXZ0OndoZW49IjIwMTgtMTAtMTVUMTQ6NTI6MjEtMDU6MDAiIHN0RXZ0OnNvZnR3YXJlQWdlbnQ9IkFkb2JlIFBob3Rvc2hvcCBDQyAyMDE4IChNYWNpbnRvc2gpIiBzdEV2dDpjaGFuZ2VkPSIvIi8+IDwvcmRmOlNlcT4gPC94bXBNTTpIaXN0b3J5PiA8eG1wTU06RGVyaXZlZEZyb20gc3RSZWY6aW5zdGFuY2VJRD0ieG1wLmlpZDo1ZWNhNTgwNC03MGM1LTQ5MWQtOTNiMS1jNDQ2ZWFmMTQzOWIiIHN0UmVmOmRvY3VtZW50SUQ9InhtcC5kaWQ6MDIxZjNiNjMtZDgyZC00Y2NkLWFhZmEtNDlhOTk2Njk2MDk5IiBzdFJlZjpvcmlnaW5hbERvY3VtZW50SUQ9InhtcC5kaWQ6MDIxZjNiNjMtZDgyZC00Y2NkLWFhZmEtNDlhOTk2Njk2MDk5Ii8+IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY+IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8+BfRQrQAAAahJREFUOE+tlctKw0AUhs8kk9T0bhXrokoRUegTKLgUBS+Lgn0AH05BxO4Uu5f6DoK4UKkLqW3Ty6JJxnNm0lLapIu0H5zMnzOTf+YMk4QJpPFxBa7bAsZ0iIIQLnCeh83iDbCv93PRaT6Cpvm9EfFcgFz+GjTPaYKOZmS4UGBxjvsLWtQyg2DAAb1nER7ONlThOrRHKk96lKcxQcwY0kBjZQeKpVfY3n+Grb3a2KiwW8VcDfvqYFqlQNNZQwxNz4CVOIBE+hTjBLgZk3uUzJblvZU4BF1fk2OnCSwZi5NXZ9iQbTJ9iUbHUjvDH9kKf8w0IYaKXvtJtvHMBRqeSd1tVWUbxlxDxgxpmspWsNwKDHp1XFrwykbMN9QssFv3eM7iYJgFsP/uUFt+bzAhhkxd0ajbfpCaIE25eYQYqjRjJgy6ttREv/ONuZjULORR9vl2JPr2C87sZxAPzxedvfErhWeQ4IZ6Z6lf56p/BOVSq+XgaWigYaqHGFZPmoI05UhPmk0Sko7O8g3p47gsBDi4FTwHLm4obepCgevi+jos8Rewgb+AW/gHJbCwLTYY6HcAAAAASUVORK5CYII=";
        private const string LowRiskImageBase64 = "iVBORw0KGgoAAAANSUhEUgAAABQAAAAUCAYAAACNiR0NAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsQAAA7EAZUrDhsAAAZ+aVRYdFhNTDpjb20uYWRvYmUueG1wAAAAAAA8P3hwYWNrZXQgYmVnaW49Iu+7vyIgaWQ9Ilc1TTBNcENlaGlIenJlU3pOVGN6a2M5ZCI/PiA8eDp4bXBtZXRhIHhtbG5zOng9ImFkb2JlOm5zOm1ldGEvIiB4OnhtcHRrPSJBZG9iZSBYTVAgQ29yZSA1LjYtYzE0MCA3OS4xNjA0NTEsIDIwMTcvMDUvMDYtMDE6MDg6MjEgICAgICAgICI+IDxyZGY6UkRGIHhtbG5zOnJkZj0iaHR0cDovL3d3dy53My5vcmcvMTk5OS8wMi8yMi1yZGYtc3ludGF4LW5zIyI+IDxyZGY6RGVzY3JpcHRpb24gcmRmOmFib3V0PSIiIHhtbG5zOnhtcD0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wLyIgeG1sbnM6eG1wTU09Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9tbS8iIHhtbG5zOnN0RXZ0PSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvc1R5cGUvUmVzb3VyY2VFdmVudCMiIHhtbG5zOnBob3Rvc2hvcD0iaHR0cDovL25zLmFkb2JlLmNvbS9waG90b3Nob3AvMS4wLyIgeG1sbnM6ZGM9Imh0dHA6Ly9wdXJsLm9yZy9kYy9lbGVtZW50cy8xLjEvIiB4bXA6Q3JlYXRvclRvb2w9IkFkb2JlIFBob3Rvc2hvcCBDQyAyMDE4IChNYWNpbnRvc2gpIiB4bXA6Q3JlYXRlRGF0ZT0iMjAxOC0xMC0xNVQxMzoyOToyNC0wNTowMCIgeG1wOk1ldGFkYXRhRGF0ZT0iMjAxOC0xMC0xNVQxMzoyOToyNC0wNTowMCIgeG1wOk1vZGlmeURhdGU9IjIwMTgtMTAtMTVUMTM6Mjk6MjQtMDU6MDAiIHhtcE1NOkluc3RhbmNlSUQ9InhtcC5paWQ6MTA4ZDY0NjAtMGQ5Yy00ODc1LThkMWYtZTJlZTMxYjBlZjI5IiB4bXBNTTpEb2N1bWVudElEPSJhZG9iZTpkb2NpZDpwaG90b3Nob3A6YWVmZWZhYWUtMmVkNi0wOTRlLTk2MTQtNTM4NTM2NWE4ODc2IiB4bXBNTTpPcmlnaW5hbERvY3VtZW50SUQ9InhtcC5kaWQ6OTkwNzRmMTktMDczOS00MzAxLWI4ZmYtY2M3NGUwNDBhYTRjIiBwaG90b3Nob3A6Q29sb3JNb2RlPSIzIiBwaG90b3Nob3A6SUNDUHJvZmlsZT0ic1JHQiBJRUM2MTk2Ni0yLjEiIGRjOmZvcm1hdD0iaW1hZ2UvcG5nIj4gPHhtcE1NOkhpc3Rvcnk+IDxyZGY6U2VxPiA8cmRmOmxpIHN0RXZ0OmFjdGlvbj0iY3JlYXRlZCIgc3RFdnQ6aW5zdGFuY2VJRD0ieG1wLmlpZDo5OTA3NGYxOS0wNzM5LTQzMDEtYjhmZi1jYzc0ZTA0MGFhNGMiIHN0RXZ0OndoZW49IjIwMTgtMTAtMTVUMTM6Mjk6MjQtMDU6MDAiIHN0RXZ0OnNvZnR3YXJlQWdlbnQ9IkFkb2JlIFBob3Rvc2hvcCBDQyAyMDE4IChNYWNpbnRvc2gpIi8+IDxyZGY6bGkgc3RFdnQ6YWN0aW9uPSJzYXZlZCIgc3RFdnQ6aW5zdGFuY2VJRD0ieG1wLmlpZDoxMDhkNjQ2MC0wZDljLTQ4NzUtOGQxZi1lMmVlMzFiMGVmMjkiIHN0RXZ0OndoZW49IjIwMTgtMTAtMTVUMTM6Mjk6MjQtMDU6MDAiIHN0RXZ0OnNvZnR3YXJlQWdlbnQ9IkFkb2JlIFBob3Rvc2hvcCBDQyAyMDE4IChNYWNpbnRvc2gpIiBzdEV2dDpjaGFuZ2VkPSIvIi8+IDwvcmRmOlNlcT4gPC94bXBNTTpIaXN0b3J5PiA8cGhvdG9zaG9wOlRleHRMYXllcnM+IDxyZGY6QmFnPiA8cmRmOmxpIHBob3Rvc2hvcDpMYXllck5hbWU9IkwiIHBob3Rvc2hvcDpMYXllclRleHQ9IkwiLz4gPC9yZGY6QmFnPiA8L3Bob3Rvc2hvcDpUZXh0TGF5ZXJzPiA8L3JkZjpEZXNjcmlwdGlvbj4gPC9yZGY6UkRGPiA8L3g6eG1wbWV0YT4gPD94cGFja2V0IGVuZD0iciI/PnSaFtEAAAFSSURBVDhPY/wPBIE76hg+//rKwMTIzEAO+Pv/L4MQOy/DavcGBsaA7bX/N9zZz8DKygmVJg/8/vWNIVrTk4HpE9BlIMPYmVkpwixAMz7+/sbAxMzIBLWDcgAyC69pX35+Yfjy4yPDl9/foSKEAU4DQYZNtS9i2BMwiSFXJ5BoQ3G78O8vBh95CwZnGSMGUzENIP8PVAI/wOvl739+gelff3+DaWIA9WIECgbGQHCEfH3N8OULBP/EEwR4DWRkZATT+frBDP/LrzP8LzgFxgYiKjgNxWMgIwMnMxuUjQpgFmEDjK6bSv4feHYRnH3QwZdv7xkY/mG6hJVTEEP9D2CK8FawwO9lHi5BBh4eMQyMzXIYGJhYJgUw/f3/D8qkHIDMYuIBlmO/f/8AZq8/FOE/f34w8LBwMDD+/vvnv/e2SmAV8A1cnpEDQC4TAFYB27zbGQBRMamZijTKUQAAAABJRU5ErkJggg==";

        /// <summary>
        /// The variables object is stored as given, with no null check here, so a null only fails
        /// later when the header or footer reads DocTitle or UsersFullName.
        /// </summary>
        public TopicToHtmlConverter(IVariables variables)
        {
            _Variables = variables;
        }

        /// <summary>
        /// Returns the complete HTML text. topic.Sections must be non-null because every section
        /// lookup enumerates it. tasks is always rendered and must be non-null, while ppe,
        /// trainings, chemicals, photos and attendees are only enumerated when their section entry
        /// exists. Entries are matched by SectionId against the GetInt value of each Sections
        /// member. When several entries share an id, FirstOrDefault uses the first one's
        /// ForcePageBreak.
        /// </summary>
        public string Convert(Topic topic,
                              List<DisplayTaskViewModel> tasks,
                              List<DisplayPPEViewModel> ppe,
                              List<DisplayTrainingViewModel> trainings,
                              List<DisplayChemicalViewModel> chemicals,
                              List<DisplayPhotoViewModel> photos,
                              List<JSAUser> attendees)
        {
            // One buffer is shared by every Add method, and they only append, so the order of
            // sections in the output is exactly the order of the calls below.
            StringBuilder sb = new StringBuilder();

            // Must come first: it writes the doctype, the head and the opening body tag that
            // AddDocumentEnd closes.
            this.AddDocumentStart(sb);

            // Add Header
            if (topic.Sections.Where(x => x.SectionId == Sections.Header.GetInt()).Any())
            {
                // The header only needs an entry to exist; its ForcePageBreak is never read, so
                // the header never starts with a page break.
                this.AddHeaderSection(topic, sb);
            }

            // Add Tasks
            this.AddTasksSection(tasks, sb);

            // Add PPE and Training
            var ppeSection = topic.Sections.FirstOrDefault(x => x.SectionId == Sections.TrainingPPE.GetInt());
            // The tasks table was written unconditionally just above, whatever the section list
            // holds. The page-break flag is compared exactly with "Y", so "y", "Yes" or null leave
            // it off.
            if (ppeSection != null)
            {
                this.AddPPEAndTrainingSection(ppe, trainings, sb, ppeSection.ForcePageBreak == "Y");
            }

            // Add Chemical
            var chemicalSection = topic.Sections.FirstOrDefault(x => x.SectionId == Sections.Chemical.GetInt());
            if (chemicalSection != null)
            {
                this.AddChemicalsSection(chemicals, sb, chemicalSection.ForcePageBreak == "Y");
            }

            // Add Photos
            var photoSection = topic.Sections.FirstOrDefault(x => x.SectionId == Sections.Photos.GetInt());
            if (photoSection != null)
            {
                this.AddPhotosSection(photos, sb, photoSection.ForcePageBreak == "Y");
            }

            // Add Footer
            var footerSection = topic.Sections.FirstOrDefault(x => x.SectionId == Sections.Footer.GetInt());
            if (footerSection != null)
            {
                this.AddFooterSection(topic, sb, footerSection.ForcePageBreak == "Y");
            }

            // Add Attendees
            if(topic.Sections.FirstOrDefault(x => x.SectionId == Sections.Attendees.GetInt()) != null)
            {
                // The attendees section takes no page-break flag, so the signature grid always
                // follows directly after whatever came before it.
                this.AddAttendeesSection(attendees, sb);
            }

            // Closes the body and html elements that AddDocumentStart opened.
            this.AddDocumentEnd(sb);

            return sb.ToString();
        }

        /// <summary>
        /// Lays attendees out three per row in a full-width table, each cell 33% wide with an
        /// optional signature image above the name. Example with 4 attendees: after the third cell
        /// the counter is 3, so "&lt;/tr&gt;&lt;tr&gt;" starts row two and the counter resets to 1.
        /// The fourth cell raises it to 2, and two blank cells pad that row before the closing
        /// &lt;/tr&gt;. With exactly 3 or 6 attendees, the final &lt;/tr&gt; closes the row that
        /// was just opened, which has no cells. With none, the table has one empty row.
        /// </summary>
        private void AddAttendeesSection(List<JSAUser> attendees, StringBuilder sb)
        {
            // The heading is written whenever the attendees entry exists, even when the list is
            // empty.
            sb.AppendLine("<br>");
            sb.AppendLine("<h2>I have reviewed and understand the above Job Safety Analysis Plan:</h2>");

            sb.AppendLine("<table width=\"100%\" cellspacing=\"0\" rules=\"all\" border=\"1\" id=\"gvAttendees\" style=\"border-collapse:collapse;\">");

            sb.AppendLine("<tr>");

            // Column that the next cell goes into, from 1 to 3. After the loop it also decides how
            // many blank cells finish the last row.
            int columnNumber = 1;

            foreach (JSAUser user in attendees)
            {
               string signatureHtml = string.Empty;

                // A blank or whitespace SignatureFile skips the file read entirely, leaving only a
                // line break above the name.
                if (!string.IsNullOrWhiteSpace(user.SignatureFile))
                {
                    // Reads the file synchronously for each attendee. A missing file yields an
                    // empty string, so the img tag below is still written but carries no image
                    // data.
                    string imageBase64 = this.ConvertImageToBase64(user.SignatureFile);

                    // Only the height is fixed at 30px, so the browser scales the width to keep
                    // the signature's proportions.
                    signatureHtml = "<img src=\"data:image/png;base64," + imageBase64 + "\" height=\"30px\">";

                    // First and last names are encoded separately and joined by a single space.
                    sb.AppendLine("<td width=\"33%\">" + signatureHtml + "<br>" + Encode(user.FirstName) + " " + Encode(user.LastName) + "<br></td>");
                }
                else
                {
                    sb.AppendLine("<td width=\"33%\"><br>" + Encode(user.FirstName) + " " + Encode(user.LastName) + "<br></td>");
                }

                // The third cell closes its row and opens the next one in one append, so the tags
                // balance only with the trailing </tr> after the loop.
                if (columnNumber == 3)
                {
                    sb.AppendLine("</tr><tr>");

                    columnNumber = 1;
                }
                else
                {
                    columnNumber += 1;
                }
            }

            // Finish end of table to close off less then 3 columns
            if (columnNumber == 2)
            {
                // A counter of 2 means one cell is already in the row, so two blanks complete it;
                // with 4 attendees this branch runs.
                sb.AppendLine("<td width=\"33%\"><br>&nbsp;&nbsp;<br></td>");
                sb.AppendLine("<td width=\"33%\"><br>&nbsp;&nbsp;<br></td>");
            }
            else if (columnNumber == 3)
            {
                // A counter of 3 means two cells are in the row, so one blank completes it; with 5
                // attendees this branch runs.
                sb.AppendLine("<td width=\"33%\"><br>&nbsp;&nbsp;<br></td>");
            }

            // Closes either the partly filled last row or the row opened by the final "</tr><tr>".
            sb.AppendLine("</tr>");

            sb.AppendLine("</table><br>");
        }

        /// <summary>
        /// Writes a bordered box holding the author, today's date and the topic's reference number.
        /// It uses the same label-and-value rows as the header, including the wrappers that appear
        /// only on Android.
        /// </summary>
        private void AddFooterSection(Topic topic, StringBuilder sb, bool forcePageBreak)
        {
            // Starts the footer on a new printed page when the footer entry's flag is "Y".
            if (forcePageBreak)
            {
                sb.AppendLine("<div style=\"page-break-before: always;\">");
            }

            // Same bordered, 99%-wide box with a 120px minimum height as the header, so the two
            // boxes line up in width.
            sb.AppendLine("<table cellspacing=\"0\" rules=\"all\" border=\"1\" style=\"width:99%; min-height:120px;\"><tbody><tr><td>");

            sb.AppendLine("<div style=\"min-height: 120px; position: relative; width:100%;\">");

            sb.AppendLine("<div style=\"float: left; width: 50%;\">");
            sb.AppendLine("  <div style =\"height: 2px;\">&nbsp;</div>");

            // On Android each label row is wrapped in a paragraph; on other platforms the divs
            // stand alone. Opening and closing are separate checks, so each pair must be edited
            // together to keep the tags balanced.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("<p>");
            }

            sb.AppendLine("  <div style=\"height: 24px; font-size: 14pt; padding-left: 10px;\">");
            sb.AppendLine("    <div style=\"float:left; width: 150px;\">Authored By:&nbsp;&nbsp;</div>");
            // The author is the name held in _Variables at render time, not anything stored on the
            // topic.
            sb.AppendLine("    <div style=\"height: 24px;\">" + Encode(_Variables.UsersFullName) + "</div>");
            sb.AppendLine("  </div>");

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("</p>");
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("<p>");
            }

            sb.AppendLine("  <div style=\"height: 24px; font-size: 14pt; padding-left: 10px;\">");
            sb.AppendLine("    <div style=\"float:left; width: 150px;\">Updated Date:&nbsp;&nbsp;</div>");
            // DateTime.Now is read while rendering, so "Updated Date" is the day the HTML was
            // built, not a date kept on the topic. The hyphens are literal in the custom format.
            sb.AppendLine("    <div style=\"height: 24px;\">" + DateTime.Now.ToString("MM-dd-yyyy") + "</div>");
            sb.AppendLine("  </div>");

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("</p>");
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("<p>");
            }

            sb.AppendLine("  <div style=\"height: 24px; font-size: 14pt; padding-left: 10px;\">");
            sb.AppendLine("    <div style=\"float:left; width: 150px;\">Ref. Number:&nbsp;&nbsp;</div>");
            // Same encoded reference number that the header prints.
            sb.AppendLine("    <div style=\"height: 24px;\">" + Encode(topic.Number) + "</div>");
            sb.AppendLine("  </div>");

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("</p>");
            }

            sb.AppendLine("</div></div></div>");

            sb.AppendLine("</td></tr></tbody></table>");
        }

        /// <summary>
        /// Two-column table with one row per chemical, holding its name and description, each cell
        /// at least 50px tall. An empty list writes only the heading row.
        /// </summary>
        private void AddChemicalsSection(List<DisplayChemicalViewModel> chemicals, StringBuilder sb, bool forcePageBreak)
        {
            // The width strings go straight into inline style attributes, so they must include
            // their unit.
            string descWidth = "280px";
            string tableWidth = "655px";
            // fontSize holds a whole CSS declaration and is concatenated directly in front of a
            // semicolon in each style.
            string fontSize = "font-size: 12";

            // The break is written before the optional page-break div, so it stays with the
            // preceding content.
            sb.AppendLine("<br>");

            if (forcePageBreak)
            {
                sb.AppendLine("<div style=\"page-break-before: always;\">");
            }

            sb.AppendLine("<table cellspacing=\"0\" rules=\"all\" border=\"1\" id=\"gvChemicals\" style=\"border-collapse:collapse;\">");

            sb.AppendLine("<tr>");
            sb.AppendLine("<th scope=\"col\" style=\"" + fontSize + "; background-color: silver; width: " + tableWidth + "; min-width: " + tableWidth + "; max-width: " + tableWidth + ";\">Chemicals</th>");
            sb.AppendLine("<th scope=\"col\" style=\"" + fontSize + "; background-color: silver; width: " + descWidth + "; min-width: " + descWidth + "; max-width: " + descWidth + ";\">Chemical Description</th>");

            sb.AppendLine("</tr>");

            foreach (DisplayChemicalViewModel chem in chemicals)
            {
                sb.AppendLine("<tr>");

                // Each row mirrors the heading: name in the first cell, description in the second,
                // both top-aligned so short and long texts start level.
                sb.AppendLine("<td valign=\"top\" style=\"width:" + descWidth + ";\">");
                sb.AppendLine("<div>");
                // Name and description are HTML-encoded, so markup characters in them display as
                // text.
                sb.AppendLine("<div style=\"" + fontSize + "; min-height: 50px; padding-left: 2px;\">" + Encode(chem.Name) + "</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</td>");

                sb.AppendLine("<td valign=\"top\" style=\"height:100%; width:" + tableWidth + ";\">");
                sb.AppendLine("<div>");
                sb.AppendLine("<div style=\"" + fontSize + "; min-height: 50px; padding-left: 2px;\">" + Encode(chem.Description) + "</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</td>");

                sb.AppendLine("</tr>");
            }

            sb.AppendLine("</table><br>");
        }

        /// <summary>
        /// Lays photos out three per row and four rows per table, each as a 250px-wide image with
        /// its description and task beneath in small text. The local lambdas all append to the same
        /// sb and read the width strings captured from this method, so changing one of those
        /// variables changes every cell that uses it. Once four rows are started, the next row goes
        /// into a fresh table with its own heading row, so each table holds at most 12 photos.
        /// </summary>
        private void AddPhotosSection(List<DisplayPhotoViewModel> photos, StringBuilder sb, bool forcePageBreak)
        {
            sb.AppendLine("<br>");

            // picwidth sets both the img width attribute and the cell width; the three column
            // widths only style the heading cells.
            string picwidth = "250px";
            string col1width = "313px";
            string col2width = "313px";
            string col3width = "313px";
            string fontsize = "smaller";
            string padding = "padding-left: 10px; padding-right: 10px;";
            string tblwidth = "280px";

            if (forcePageBreak)
            {
                sb.AppendLine("<div style=\"page-break-before: always;\">");
            }

            // Called again for every new table, so each block of up to four rows carries its own
            // "Photo(s)" heading row.
            Action StartTable = () =>
            {
                sb.AppendLine("<table cellspacing=\"0\" rules=\"all\" border=\"1\" id=\"ContentPlaceHolder1_gvPhotos\" style=\"border-collapse:collapse;\">");

                sb.AppendLine("<tr>");

                sb.AppendLine("<th scope=\"col\" style=\"background-color: silver; width:" + col1width + ";\">Photo(s)</th>");
                sb.AppendLine("<th scope=\"col\" style=\"background-color: silver; width:" + col2width + ";\">&nbsp;</th>");
                sb.AppendLine("<th scope=\"col\" style=\"background-color: silver; width:" + col3width + ";\">&nbsp;</th>");

                sb.AppendLine("</tr>");
            };

            Action EndTable = () =>
            {
                sb.AppendLine("</table><br>");
            };

            Action StartRow = () =>
            {
                sb.AppendLine("<tr>");
            };

            // Writes one photo cell: the img markup passed in, then a nested fixed-width table
            // with the encoded description and task on separate rows.
            Action<string, DisplayPhotoViewModel> AddCell = (photoHtml, photo) =>
            {
                sb.AppendLine("<td align=\"left\" valign=\"top\" style=\"width:" + picwidth + ";\">");
                sb.AppendLine("<div>");
                sb.AppendLine("<div style=\"min-height: 30px; text-align: center; padding-top: 2px;\">");
                sb.AppendLine(photoHtml);
                // The caption table is 280px wide, a little wider than the 250px image above it.
                sb.AppendLine("<br><table width=\"" + tblwidth + "\"><tr><td width=\"" + tblwidth + "\"><div style=\"" + padding + " font-size: " + fontsize + ";\">" + Encode(photo.Description) + "</div></td></tr>");
                sb.AppendLine("<tr><td width=\"" + tblwidth + "\"><div style=\"" + padding + " font-size: " + fontsize + ";\">" + Encode(photo.Task) + "</div></td></tr></table>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</td>");
            };

            Action EndRow = () =>
            {
                sb.AppendLine("</tr>");
            };

            // Blank cell with two lines of non-breaking spaces, used to fill the places left in a
            // partial last row so it still has three cells.
            Action AddEmptyCell = () =>
            {
                sb.AppendLine("<td align=\"left\" valign=\"top\" style=\"width:" + picwidth + ";\">");
                sb.AppendLine("<div>");
                sb.AppendLine("<div style=\"min-height: 30px; text-align: center;\">");
                sb.AppendLine("<br><span style=\"font-size: smaller;\">&nbsp;</span>");
                sb.AppendLine("<br><span style=\"font-size: smaller;\">&nbsp;</span>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</td>");
            };

            // The first table is opened before the loop, so even an empty list produces a table
            // with its heading row.
            StartTable();

            // Position for the next photo in the current row, from 1 to 3.
            int columnNumber = 1;
            // Rows started in the current table. It rises when a row opens, not when it closes, so
            // it reaches 4 as soon as the fourth row gets its first photo.
            int rowNumber = 0;

            foreach (DisplayPhotoViewModel photo in photos)
            {
                // Every photo file is read and base64-encoded before its position is decided; a
                // missing file gives an img with an empty data URI.
                string picHTML = "<p><img src=\"data:image/png;base64," + ConvertImageToBase64(photo.File) + "\" width=\"" + picwidth + "\"></p>";

                if (columnNumber == 1)
                {
                    // Checked only when a new row is about to open, so the split always falls
                    // between rows. With 14 photos, photos 1 to 12 fill rows 1 to 4. Photo 13
                    // finds rowNumber at 4, the table is ended and restarted, and the photo opens
                    // row 1 of the second table.
                    if (rowNumber == 4)
                    {
                        EndTable();
                        StartTable();
                        rowNumber = 0;
                    }

                    StartRow();
                    AddCell(picHTML, photo);

                    // rowNumber rises only here, when a row opens, which is what the four-row
                    // check above relies on.
                    columnNumber += 1;
                    rowNumber += 1;
                }
                else if (columnNumber == 2)
                {
                    AddCell(picHTML, photo);

                    columnNumber += 1;
                }
                else if (columnNumber == 3)
                {
                    // The third photo closes its row and resets the column, so the next photo
                    // opens a new row.
                    AddCell(picHTML, photo);
                    EndRow();

                    columnNumber = 1;
                }
            }

            // Finish end of table to close off less then 3 columns
            if (columnNumber == 2)
            {
                // A column of 2 means one photo sits in the open row, so two blanks complete it;
                // 13 photos end here.
                AddEmptyCell();
                AddEmptyCell();
                EndRow();
            }

            // A column of 3 means two photos are in the row, so one blank finishes it; 14 photos
            // end here. The block above leaves columnNumber unchanged, so at most one of the two
            // runs.
            if (columnNumber == 3)
            {
                AddEmptyCell();
                EndRow();
            }

            // Closes the last table. A photo count that is a multiple of three leaves the column
            // at 1 and needs no padding.
            EndTable();
        }

        /// <summary>
        /// Writes one heading row and one body row: all PPE names stacked in the left cell and all
        /// training names in the right, each followed by a line break. Empty lists give empty cells
        /// at the minimum height rather than missing rows.
        /// </summary>
        private void AddPPEAndTrainingSection(List<DisplayPPEViewModel> ppe, List<DisplayTrainingViewModel> trainings, StringBuilder sb, bool forcePageBreak)
        {
            string descWidth = "467px";
            string tableWidth = "468px";
            string fontSize = "font-size: 12";

            sb.AppendLine("<br>");

            if (forcePageBreak)
            {
                sb.AppendLine("<div style=\"page-break-before: always;\">");
            }

            descWidth = "467px";

            tableWidth = "468px";

            sb.AppendLine("<table cellspacing=\"0\" rules=\"all\" border=\"1\" id=\"gvTrainingPPE\" style=\"border-collapse:collapse;\">");

            sb.AppendLine("<tr>");
            sb.AppendLine("<th scope=\"col\" style=\"" + fontSize + "; background-color: silver; width: " + tableWidth + "; min-width: " + tableWidth + "; max-width: " + tableWidth + ";\">Required PPE</th>");
            sb.AppendLine("<th scope=\"col\" style=\"" + fontSize + "; background-color: silver; width: " + descWidth + "; min-width: " + descWidth + "; max-width: " + descWidth + ";\">Required Training</th>");
            sb.AppendLine("</tr>");


            // The PPE markup is built as a separate string before it goes into sb; its wrapper
            // divs use single-quoted attributes, which HTML accepts the same as double quotes.
            var ppeHtml = "<div style='width: 100%'><div style='float:left; min-width:210px; padding-top:5px;'>";
            foreach (var p in ppe)
            {
                // Each name is encoded before it is appended; an empty ppe list leaves only the
                // wrapper divs.
                ppeHtml += Encode(p.Name) + "<br />";
            }
            ppeHtml +="</div></div>";

            var trainingHtml = "<div style='width: 100%'><div style='float:left; min-width:210px; padding-top:5px;'>";
            foreach (var t in trainings)
            {
                trainingHtml += Encode(t.Name) + "<br />";
            }
            trainingHtml += "</div></div>";


            // The whole section is a single body row, however many items the two lists hold.
            sb.AppendLine("<tr>");

            sb.AppendLine("<td valign=\"top\" style=\"width:" + descWidth + ";\">");
            sb.AppendLine("<div>");
            sb.AppendLine("<div style=\"" + fontSize + "; min-height: 50px;\">" + ppeHtml + "</div>");
            sb.AppendLine("</div>");
            sb.AppendLine("</td>");

            sb.AppendLine("<td valign=\"top\" style=\"height:100%; width:" + tableWidth + ";\">");
            sb.AppendLine("<div>");
            sb.AppendLine("<div style=\"" + fontSize + "; min-height: 50px;\">" + trainingHtml + "</div>");
            sb.AppendLine("</div>");
            sb.AppendLine("</td>");

            sb.AppendLine("</tr>");

            sb.AppendLine("</table><br>");
        }

        /// <summary>
        /// Writes the bordered title box: the document title at the bottom right, and a left column
        /// of label and value rows for division, project, location, reference number, author and
        /// today's date. The topic name follows in large centred type beneath the box. Topic and
        /// _Variables values are encoded, and the date is generated while rendering.
        /// </summary>
        private void AddHeaderSection(Topic topic, StringBuilder sb)
        {
            sb.AppendLine("<table cellspacing=\"0\" rules=\"all\" border=\"1\" style=\"width:99%; min-height:120px;\"><tbody><tr><td>");

            sb.AppendLine("<div style=\"min-height: 120px; position: relative; width:100%;\">");

            // Absolutely positioned against the relatively positioned wrapper, so the title sits
            // in the box's bottom-right corner regardless of the left-hand rows. The wrapper's
            // 120px minimum height keeps the box tall enough for it.
            sb.AppendLine("<div style=\"font-size: 34pt; padding-right: 10px; position:absolute; bottom: 0; right:0; width: 540px; height: 50px; text-align: right;\">");
            // DocTitle comes from _Variables rather than the topic, so every document rendered
            // with the same variables shows the same title.
            sb.AppendLine("  <span>" + Encode(_Variables.DocTitle) + "</span>");
            sb.AppendLine("  <div style=\"height: 2px;\">&nbsp;</div>");
            sb.AppendLine("</div>");

            sb.AppendLine("<div style=\"float: left; width: 50%;\">");
            sb.AppendLine("  <div style =\"height: 2px;\">&nbsp;</div>");

            // Same Android-only paragraph wrapping as in the footer. Each "<p>" check here pairs
            // with the "</p>" check after its row.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("<p>");
            }

            sb.AppendLine("  <div style=\"height: 24px; font-size: 14pt; padding-left: 10px;\">");
            sb.AppendLine("    <div style=\"float:left; width: 150px;\">Division:&nbsp;&nbsp;</div>");
            sb.AppendLine("    <div style=\"height: 24px;\">" + Encode(topic.Division) + "</div>");
            sb.AppendLine("  </div>");

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("</p>");
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("<p>");
            }


            sb.AppendLine("  <div style=\"height: 24px; font-size: 14pt; padding-left: 10px;\">");
            sb.AppendLine("    <div style=\"float:left; width: 150px;\">Project:&nbsp;&nbsp;</div>");
            sb.AppendLine("    <div style=\"height: 24px;\">" + Encode(topic.Project) + "</div>");
            sb.AppendLine("  </div>");

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("</p>");
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("<p>");
            }

            sb.AppendLine("  <div style=\"height: 24px; font-size: 14pt; padding-left: 10px;\">");
            sb.AppendLine("    <div style=\"float:left; width: 150px;\">Location Descr.:&nbsp;&nbsp;</div>");
            sb.AppendLine("    <div style=\"height: 24px;\">" + Encode(topic.Location) + "</div>");
            sb.AppendLine("  </div>");

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("</p>");
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("<p>");
            }

            sb.AppendLine("  <div style=\"height: 24px; font-size: 14pt; padding-left: 10px;\">");
            sb.AppendLine("    <div style=\"float:left; width: 150px;\">Ref. Number:&nbsp;&nbsp;</div>");
            sb.AppendLine("    <div style=\"height: 24px;\">" + Encode(topic.Number) + "</div>");
            sb.AppendLine("  </div>");

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("</p>");
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("<p>");
            }

            sb.AppendLine("  <div style=\"height: 24px; font-size: 14pt; padding-left: 10px;\">");
            sb.AppendLine("    <div style=\"float:left; width: 150px;\">Authored By:&nbsp;&nbsp;</div>");
            sb.AppendLine("    <div style=\"height: 24px;\">" + Encode(_Variables.UsersFullName) + "</div>");
            sb.AppendLine("  </div>");

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("</p>");
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("<p>");
            }

            sb.AppendLine("  <div style=\"height: 24px; font-size: 14pt; padding-left: 10px;\">");
            sb.AppendLine("    <div style=\"float:left; width: 150px;\">Updated Date:&nbsp;&nbsp;</div>");
            sb.AppendLine("    <div style=\"height: 24px;\">" + DateTime.Now.ToString("MM-dd-yyyy") + "</div>");
            sb.AppendLine("  </div>");

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                sb.AppendLine("</p>");
            }

            sb.AppendLine("</div>");

            sb.AppendLine("</div>");
            sb.AppendLine("</td></tr></tbody></table>");

            // The topic name sits outside the bordered table, centred across the full width, with
            // a break before the tasks table that follows.
            sb.AppendLine("<div style=\"width: 100%; font-size: 24pt; text-align: center;\">");
            sb.AppendLine(Encode(topic.Name));
            sb.AppendLine("</div><br>");
        }

        /// <summary>
        /// Writes the four-column task table: number, task, hazard and control. A task's number and
        /// name cells span all rows of its hazards, and each hazard cell spans its controls. If
        /// hazard A has 2 controls and hazard B has none, the rowspan is 2 + 1 = 3. Row 1 holds the
        /// task, A and A's first control; row 2 holds A's second control; row 3 holds B and an
        /// empty control cell. A task without hazards gets rowspan 1 and two empty cells.
        /// </summary>
        private void AddTasksSection(List<DisplayTaskViewModel> tasks, StringBuilder sb)
        {
            // Column Widths
            string col1width = "30px";
            string col2width = "240px";
            string col3width = "250px";
            string col4width = "250px";

            string fontSize = "font-size: 12";

            // Always written, right after the header, with no page-break option; with no tasks it
            // holds only the heading row.
            sb.AppendLine("<table cellspacing=\"0\" rules=\"all\" border=\"1\" id=\"gvTasks\" style=\"width:99%; border-collapse:collapse;\">");

            sb.AppendLine("<tr>");
            sb.AppendLine("<th scope=\"col\" style=\"" + fontSize + "; background-color: silver; width:" + col1width + "; min-width: " + col1width + "; max-width:" + col1width + ";\">#</th>");
            sb.AppendLine("<th scope=\"col\" style=\"" + fontSize + "; background-color: silver; width:" + col2width + "; min-width: " + col2width + "; max-width:" + col2width + ";\">Task</th>");
            sb.AppendLine("<th scope=\"col\" style=\"" + fontSize + "; background-color: silver; width:" + col3width + "; min-width: " + col3width + "; max-width:" + col3width + ";\">Hazard</th>");
            sb.AppendLine("<th scope=\"col\" style=\"" + fontSize + "; background-color: silver; width:" + col4width + "; min-width: " + col4width + "; max-width:" + col4width + ";\">Control</th>");
            sb.AppendLine("</tr>");

            foreach (DisplayTaskViewModel task in tasks)
            {
                // Rowspans need to span the total number of controls
                int rowSpanCount = Math.Max(1, task.Hazards.Sum(x => Math.Max(1, x.Controls.Count)));

                // TASK#              
                sb.AppendLine("<tr>");
                // task.Number goes in through ToString without Encode, and this cell uses a
                // literal 30px width.
                sb.AppendLine("<td align=\"center\" valign=\"top\" rowspan=\"" + rowSpanCount.ToString() + "\" style=\"width:30px;\">" + task.Number.ToString() + "</td>");

                // TASK DESC
                sb.AppendLine("<td valign='top' rowspan='" + rowSpanCount.ToString() + "' style='width:" + col2width + ";'>");
                // Append rather than AppendLine, so these pieces share one output line; whitespace
                // between tags does not change the rendering.
                sb.Append("<div>");
                sb.Append("<div style=\"" + fontSize + "; padding-left: 2px;\">" + Encode(task.Name) + "</div>");
                sb.Append("</div>");
                sb.Append("</td>");

                // Loop Hazards for task
                foreach (DisplayHazardViewModel hazard in task.Hazards)
                {
                    // If not first iteration add a new row
                    if (task.Hazards.IndexOf(hazard) > 0)
                    {
                        // The first hazard shares the row that the task cells opened, and later
                        // hazards open their own. IndexOf returns the first matching position, so
                        // this relies on each hazard appearing only once in task.Hazards.
                        sb.AppendLine("<tr>");
                    }

                    // HAZARD DESC
                    int hazardControlCount = Math.Max(1, hazard.Controls.Count);

                    // The hazard cell spans its own controls. A hazard with no controls spans one
                    // row, which gets an empty control cell and is closed after the hazard cell.
                    sb.AppendLine("<td valign=\"top\" rowspan=\"" + hazardControlCount.ToString() + "\" style=\"height:100%; width:" + col3width + ";\">");
                    sb.AppendLine("<div style=\"\">");

                    // Risk Level Icon
                    string riskLevelImageHtml = string.Empty;

                    // Create Icon
                    if (hazard.IsRiskLevelVisible)
                    {
                        // Low is the default: any RiskLetter other than "M" or "H", including null
                        // or lower case, shows the low icon. The two checks are separate ifs, but
                        // a letter can equal only one of them.
                        string imageBase64 = LowRiskImageBase64;

                        if (hazard.RiskLetter == "M")
                        {
                            imageBase64 = MediumRiskImageBase64;
                        }

                        if (hazard.RiskLetter == "H")
                        {
                            imageBase64 = HighRiskImageBase64;
                        }

                        // Two non-breaking spaces separate the icon from the hazard name, and the
                        // icon is scaled to 20px wide.
                        riskLevelImageHtml = "&nbsp;&nbsp;<img src=\"data:image/png;base64," + imageBase64 + "\" width=\"20px\" style=\"padding-top:8px;\">";
                    }

                    // hazard.Name is encoded, but the icon markup is appended as is, since it is
                    // built only from the constants above.
                    sb.AppendLine("<div style=\"" + fontSize + "; padding-left: 2px;\">" + Encode(hazard.Name) + riskLevelImageHtml + "</div>");
                    sb.AppendLine("</div>");
                    sb.AppendLine("</td>");

                    // The control loop below writes nothing for an empty list, so this fills the
                    // hazard's single spanned row with a blank control cell and closes it.
                    if (hazard.Controls.Count == 0)
                    {
                        sb.AppendLine("<td valign=\"top\" style=\"width:" + col4width + ";\">&nbsp;</td></tr>");
                    }

                    // Loop Controls for Hazard
                    foreach (DisplayControlViewModel control in hazard.Controls)
                    {
                        // If not first iteration add a new row
                        if (hazard.Controls.IndexOf(control) > 0)
                        {
                            // Later controls open rows that hold only a control cell, because the
                            // task and hazard cells above reach down into them through rowspan.
                            sb.AppendLine("<tr>");
                        }

                        // CONTROL DESC
                        sb.AppendLine("<td valign=\"top\" style=\"width:" + col4width + ";\">");
                        sb.AppendLine("<div>");
                        sb.AppendLine("<div style=\"" + fontSize + "; padding-left: 2px;\">" + Encode(control.Name) + "</div>");
                        sb.AppendLine("</div>");
                        sb.AppendLine("</td>");

                        // A control closes its row. That one tag ends the row the task or
                        // hazard cells opened, and also every row opened here, so the number of
                        // rows written equals the sum computed for rowspanCount.
                        sb.AppendLine("</tr>");
                    }
                }

                // With no hazards, the row opened for the task is still open; two blank cells fill
                // the hazard and control columns and close it, matching a rowSpanCount of 1.
                if (task.Hazards.Count == 0)
                {
                    sb.AppendLine("<td style=\"width:" + col3width + ";\">&nbsp;</td><td style=\"width:" + col4width + ";\">&nbsp;</td></tr>");
                }
            }

            sb.AppendLine("</table>");

            sb.AppendLine("</div>");
        }

        /// <summary>
        /// Opens the document. The head holds only a content-type meta tag and a fixed title, with
        /// no stylesheet, so all styling in the page is inline.
        /// </summary>
        private void AddDocumentStart(StringBuilder sb)
        {
            sb.AppendLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/strict.dtd\">");
            sb.AppendLine("<html xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:fr=\"http://factisresearch.com/ns/fr\">");
            sb.AppendLine("<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=ISO-8859-15\"><title>JSA</title></head><body>");
        }

        /// <summary>
        /// Pairs with AddDocumentStart; Convert calls it last.
        /// </summary>
        private void AddDocumentEnd(StringBuilder sb)
        {
            sb.AppendLine("</body></html>");
        }

        /// <summary>
        /// Shared encoder for model values. It accepts any object, calls ToString on non-null
        /// values and HTML-encodes the result, so characters such as &lt;, &gt; and &amp; show as
        /// text rather than markup. The null-conditional call means a null value does not throw
        /// here.
        /// </summary>
        private static string Encode(object value)
        {
            return WebUtility.HtmlEncode(value?.ToString());
        }

        /// <summary>
        /// Turns a stored file name into a full path through the IFileManager that the Splat
        /// locator returns, then returns the whole file as one base64 string for a data URI. A
        /// missing file produces an empty string instead of an exception.
        /// </summary>
        private string ConvertImageToBase64(string imageFilePath)
        {
            // Signatures and photos are kept by file name in the phone's photo folder.
            imageFilePath = Splat.Locator.Current.GetService<Services.IFileManager>().ConvertToFullPath(imageFilePath);
            if (!System.IO.File.Exists(imageFilePath))
            {
                return string.Empty;
            }

            // Reads the whole file into memory at once; the base64 text is about four thirds of
            // the file's size. Both callers label the result image/png whatever the file holds.
            var imageArray = System.IO.File.ReadAllBytes(imageFilePath);
            return System.Convert.ToBase64String(imageArray);
        }
    }
}
