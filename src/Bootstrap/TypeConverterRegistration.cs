/*
 * Register has an empty body, so calling it does nothing beyond loading TypeConverterRegistration;
 * the class holds no fields or state.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace SolmeRen.Bootstrap
{   
    internal class TypeConverterRegistration
    {   
        //------------------------------------------------------------------------------------------
                     
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Register()
        {     
        }
    }//End of class TypeConverterRegistration
}
