/*
 * Exposes the base class's shared application context, typed as this sealed WebContext, through
 * the static Current property.
 */
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel.DomainServices.Client.ApplicationServices;

namespace FileUploadCenter
{
    public sealed class WebContext : WebContextBase
    {
        public WebContext()
        {
        }

        public static WebContext Current
        {
            // A null Current is returned as null; an instance of any other type makes this cast
            // throw.
            get { return (WebContext)WebContextBase.Current; }
        }
    }
}
