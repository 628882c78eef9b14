/*
 * Holds one shared exception for an invalid parent view. The private constructors prevent outside
 * instantiation, so the exception is reached only through the static property.
 */
using System;
using Autodesk.Revit;
using Autodesk.Revit.DB;


namespace Alviria.Revit.SphericalShotsAPI
{    
    public class ShotpointCreationExceptions
    {
        //
        //  Restrict constructors
        //
        private ShotpointCreationExceptions(
          ShotpointCreationExceptions other
        )
        {
            throw new System.InvalidOperationException(
              "cannot be copy-constructed"
            );
        }

        private ShotpointCreationExceptions()
        {
        }

        public static System.Exception InvalidViewException
        {
            get
            {
                // Every read returns the same Exception instance, which is created once with the
                // class.
                return invalidViewException_;
            }
        }

        //
        //  Error string for invalid parent view
        //
        private static System.Exception invalidViewException_ =
          new System.Exception("Invalid parent view");
    }
}
