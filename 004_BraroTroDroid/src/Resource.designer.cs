#pragma warning disable 1591

namespace BraroTro.Droid {
    
    
	/// <summary>
	/// Convenience class for accessing Android resources from C# code.
	/// </summary>
    public partial class Resource {
        
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			
			// aapt resource value: 0x7f130000
			public const int file_paths = 2131820544;
			
			// aapt resource value: 0x7f130001
			public const int file_provider_paths = 2131820545;
			
			// aapt resource value: 0x7f130002
			public const int image_share_filepaths = 2131820546;
			
			// aapt resource value: 0x7f130003
			public const int network_security_config = 2131820547;
			
			// aapt resource value: 0x7f130004
			public const int standalone_badge = 2131820548;
			
			// aapt resource value: 0x7f130005
			public const int standalone_badge_gravity_bottom_end = 2131820549;
			
			// aapt resource value: 0x7f130006
			public const int standalone_badge_gravity_bottom_start = 2131820550;
			
			// aapt resource value: 0x7f130007
			public const int standalone_badge_gravity_top_start = 2131820551;
			
			// aapt resource value: 0x7f130008
			public const int standalone_badge_offset = 2131820552;
			
			// aapt resource value: 0x7f130009
			public const int xamarin_essentials_fileprovider_file_paths = 2131820553;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
    }
}

#pragma warning restore 1591
