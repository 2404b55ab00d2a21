/*
 * A static class that declares no members.
 */
using PelvoLor.Models;
using PelvoLor.ViewModels;
using PelvoLor.Views;
using Sri.Xamarin.Common;
using Xamarin.Forms;

namespace PelvoLor.Helpers.Extensions
{
    public static class CustomerExtension
    {

    }
}
