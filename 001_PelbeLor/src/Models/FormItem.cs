using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PelbeLor.Models
{
    /// <summary>
    /// One question of a form with its answer (PelbeLorLoadInspection, PelbeLorLoadInspectionNew).
    /// The answer lives in ItemValue / ItemOptionValue; a signature question keeps the server's
    /// reference to its image in ItemOptionValue, or new bytes in NewSignatureImageBytes until saved.
    /// </summary>
    public class FormItem
    {
        public string ChecklistItemId { get; set; }
        public string ChecklistItemDetailId { get; set; }
        public string FormsInspectionId { get; set; }
        public string InspectionItemId { get; set; }
        public QuestionType QuestionTypeId { get; set; }
        public string Question { get; set; }
        public string QuestionInfo { get; set; }
        public string ItemValue { get; set; }
        public string ItemOptionValue { get; set; }
        public string ItemOption1Value { get; set; }
        public string MCItems { get; set; }
        public string ItemUOfM { get; set; }
        public string ItemMinValue { get; set; }
        public string ItemMaxValue { get; set; }
        public string Notes { get; set; }
        public string Cat { get; set; }
        public string CatNotes { get; set; }
        public string UseNotes { get; set; }
        public bool ShowCorrectiveAction { get; set; }
        public bool IsPhotoAvailable { get; set; }
        public int HasImage { get; set; }
        public string CurrentColor { get; set; }
        public List<FormItem> ChildItems { get; set; }

        [JsonIgnore]
        public List<Photo> Photos { get; set; } = new List<Photo>();

        [JsonIgnore]
        public string FormsColors { get; set; }

        [JsonIgnore]
        public byte[] NewSignatureImageBytes { get; set; }

        /// <summary>
        /// Follow-up questions show when there are any and the question is not a Yes/No/N/A one, or
        /// its answer is No ("F").
        /// </summary>
        [JsonIgnore]
        public bool ShowFollowupQuestions => ChildItems != null && ChildItems.Count > 0
                                             && (QuestionTypeId != QuestionType.YesNoNA || ItemOptionValue == "F");

        [JsonIgnore]
        public bool IsNotesAvailable => !string.IsNullOrWhiteSpace(Notes);

        [JsonIgnore]
        public bool IsSignatureAvailable => QuestionTypeId == QuestionType.Signature && !string.IsNullOrWhiteSpace(ItemOptionValue);

        [JsonIgnore]
        public string SignatureImageUrl => IsSignatureAvailable ? GetFullImageUrl(ItemOptionValue) : null;

        /// <summary>
        /// An image reference the server gave, as an address on the forms server (an absolute
        /// address is kept as it is).
        /// </summary>
        public string GetFullImageUrl(string imageReference)
        {
            if (imageReference.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                return imageReference;
            return "https://login.formsportal.example/" + imageReference.TrimStart('/');
        }
    }
}
