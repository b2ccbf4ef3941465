/*
 * Turns an image name into a resource path string.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Core;


namespace SolmeRen.ViewModel
{
    public class ImageHelper
    {
        public static object GetImage(string name)
        {
            object image = null;

            if (!String.IsNullOrEmpty(name))
            {
                // For example, "open" becomes "/SolmeRen;component/Resources/Images/open.png". A
                // null or empty name returns null.
                image = "/SolmeRen;component/Resources/Images/" + name + ".png";
            }

            return image;
        }
    }
}
