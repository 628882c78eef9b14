/*
 * Reads the named numbers stored on the element behind a face reference, through one shared
 * instance. The reference's element is fetched from the document, its entity under
 * EntitySchemaManager's shot point schema is read, and the DoubleProperties map is copied into a
 * new dictionary for the caller.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Alviria.Revit.ExtensibleStorage;

namespace Alviria.Revit.SphericalShotsAPI
{
    class FacesManager
    {
        private static readonly FacesManager instance_ = new FacesManager();

        public static FacesManager Instance => instance_;

        /// <summary>
        /// The named numbers of the face's element: its DoubleProperties under the schema of
        /// EntitySchemaManager. Empty where the element holds none.
        /// </summary>
        public Dictionary<string, double> GetFaceProperties(Document document, Reference reference)
        {
            var properties = new Dictionary<string, double>();
            var element = document.GetElement(reference.ElementId);
            // A reference whose element isn't in the document gives an empty dictionary instead of
            // failing.
            if (element == null) return properties;
            var entity = element.GetEntity(EntitySchemaManager.Instance.ShotpointEntitySchema);
            // An element that holds no entity of this schema also leaves the dictionary empty.
            if (entity != null && entity.IsValid())
            {
                foreach (var property in entity.Get<IDictionary<string, double>>("DoubleProperties", UnitTypeId.Custom))
                {
                    properties.Add(property.Key, property.Value);
                }
            }
            return properties;
        }
    }
}
