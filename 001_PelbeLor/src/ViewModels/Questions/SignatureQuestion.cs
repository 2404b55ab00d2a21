/*
 * Holds a signature answer as image bytes and keeps it in sync with the form item's stored value.
 * At construction the image comes from one of two places: a relative reference in ItemOptionValue
 * that is fetched through IRestService, or unsaved bytes already kept in NewSignatureImageBytes.
 * Any later change to Image counts as a new drawing. It clears the stored reference and keeps the
 * bytes as the new signature, unless the change happens while loading.
 */
using System.Runtime.CompilerServices;
using PelbeLor.Models;
using PelbeLor.Services;
using Splat;
using Xamarin.Forms;

namespace PelbeLor.ViewModels.Questions
{
    public class SignatureQuestion : QuestionBase
    {
        private const string Saved = "SigSaved";
        private const string Delete = "SigDeleted";

        private readonly IRestService _Service;

        private byte[] _Image;
        private string _InitialValue;

        /// <summary>
        /// True while Image is being set from stored data, so OnPropertyChanged does not treat that
        /// load as a user edit.
        /// </summary>
        private bool _IsLoading;

        public byte[] Image 
        {
            get => _Image;
            set => SetProperty(ref _Image, value);
        }

        public Command SignatureClearedCommand { get; }

        public SignatureQuestion(FormItem item) : base(item)
        {
             _Service = Locator.Current.GetService<IRestService>();
             // Captured before LoadImage runs, so a reset can bring back the original stored
             // reference.
             _InitialValue = Item.ItemOptionValue;

            SignatureClearedCommand = new Command(SignatureCleared);

            LoadImage();
        }
        
        /// <summary>
        /// Only the form item is restored; the Image property keeps whatever is currently drawn.
        /// </summary>
        public override void ResetToPreviousValue()
        {
            Item.NewSignatureImageBytes = null;
            Item.ItemOptionValue = _InitialValue;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Image))
            {
                // Any edit made outside a load drops the stored reference, so the new bytes become
                // the signature that is kept.
                if(! _IsLoading) 
                {
                    Item.ItemOptionValue = string.Empty;
                    Item.NewSignatureImageBytes = Image;
                }
            }
        }

        private void LoadImage()
        {
            // With no stored reference, only unsaved bytes can be shown; an empty byte array is
            // skipped like null.
            if(string.IsNullOrWhiteSpace(Item.ItemOptionValue))
            {
                if(Item.NewSignatureImageBytes!= null && Item.NewSignatureImageBytes.Length > 0)
                {
                    LoadImageFromBytes();
                }
                return;
            }

            _IsLoading = true;
            
            var url = Item.GetFullImageUrl(Item.ItemOptionValue);
            try
            {
                // The fetch runs synchronously in the constructor. If it throws, the exception is
                // swallowed and Image is left unset.
                Image = _Service.GetByteArray(url);
            }
            catch (System.Exception)
            {
            }

            // This reset sits after the catch, so the flag is cleared whether or not the fetch
            // succeeded.
            _IsLoading = false;
        }

        private void LoadImageFromBytes()
        {
            _IsLoading = true;
            Image = Item.NewSignatureImageBytes;
            _IsLoading = false;
        }

        private void SignatureCleared()
        {
            // Only the pending bytes are discarded; Image and the stored reference are left
            // untouched here.
            Item.NewSignatureImageBytes = null;
        }
    }
}
