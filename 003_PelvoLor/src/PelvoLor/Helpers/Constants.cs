/*
 * Logo image resource names. The fields are static but not readonly, so code can reassign them.
 */
namespace PelvoLor.Helpers
{
	public class Constants
	{
        /// SINGLE//
        public static string LogoHorizontalLarge = "LogoHorizontalLarge_rev";
        public static string LogoHorizontalSmall = "LogoHorizontalSmall_rev";

        /// DUO//
        public static string LogoHorizontalDuo = "LogoSquare";
    } 
} 
