/*
 * Application entry: the constructor adds a WebContext to the lifetime objects, and Startup sets
 * the root visual to a MainPage built from three page parameters.
 */
using System.Windows;

namespace FileUploadCenter
{
    public class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
            this.ApplicationLifetimeObjects.Add(new WebContext());
        }

        /// <summary>
        /// 用页面传入的参数cip、ext、fSize创建上传控件
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            this.RootVisual = new MainPage(e.InitParams["cip"], e.InitParams["ext"], e.InitParams["fSize"]);
        }
    }
}
