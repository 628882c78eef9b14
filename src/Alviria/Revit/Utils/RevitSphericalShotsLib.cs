/*
 * Supports a Revit add-in that works with shot points and renders a view's geometry into a native
 * scene. It converts values to and from Revit's internal units and provides small holders that own
 * unmanaged memory until a marshal_context disposes them. It also offers string helpers, fixed UI
 * and overlay label text, and an extensible-storage schema that is looked up or built once with
 * its singleton. ShotpointCreationOptions carries the defaults for a new shot point. SceneCreator
 * walks the elements visible in a view, turns their solid faces into triangles through
 * RevitGeometryConverter and RevitFaceConverter, and passes points, triangles and brushes to
 * SnapshotLib. A caller sets the display property and scale first, then calls createScene, then
 * reads the result with getScene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Alviria.Revit.Utils
{
	/// <summary>
	/// Revit stores lengths in feet, areas in square feet and volumes in cubic feet; the
	/// plain-named methods convert out of those units and the From methods convert back in.
	/// </summary>
	internal class UnitConverter
	{
		/// <summary>
		/// For example, an internal length of 1.0 (one foot) comes out as 304.8, and Meters gives
		/// 0.3048 for the same value.
		/// </summary>
		public static double Millimeters(double value)
		{
			return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Millimeters);
		}

		public static double Meters(double value)
		{
			return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Meters);
		}

		public static double SquareMeters(double value)
		{
			return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.SquareMeters);
		}

		public static double CubicMeters(double value)
		{
			return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.CubicMeters);
		}

		public static double FromMillimeters(double value)
		{
			return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.Millimeters);
		}

		public static double FromMeters(double value)
		{
			return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.Meters);
		}

		public static double FromSquareMeters(double value)
		{
			return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.SquareMeters);
		}

		public static double FromCubicMeters(double value)
		{
			return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.CubicMeters);
		}
	}
}
namespace msclr.interop
{
	/// <summary>
	/// Common base of the two native holders, so both can sit in a marshal_context's clean-up list.
	/// </summary>
	internal class context_node_base
	{
		public static bool _Needs_Context = true;


		public context_node_base()
		{
		}
	}
	internal class NativeBufferHolder : context_node_base, IDisposable
	{
		/// <summary>
		/// Native buffer released through Module1.DeleteNativeBuffer when the holder is disposed.
		/// </summary>
		private unsafe sbyte* _ptr;

		private unsafe void Release()
		{
			Module1.DeleteNativeBuffer(_ptr);
		}

		/// <summary>
		/// Both branches hand the same pointer to Module1.DeleteNativeBuffer; Dispose() takes the
		/// disposing path and then suppresses finalization.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Module1.DeleteNativeBuffer(_ptr);
				return;
			}
			Release();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	internal class UnicodeStringHandle : context_node_base, IDisposable
	{
		/// <summary>
		/// Address of the unmanaged UTF-16 copy, or zero when there is nothing to free.
		/// </summary>
		private nint _ip;

		/// <summary>
		/// Copies the managed string into unmanaged memory as null-terminated UTF-16 and writes
		/// that address into the caller's pointer. The caller's char* stays valid only until this
		/// handle is disposed. For a null string StringToHGlobalUni returns zero, so the caller
		/// receives a null pointer.
		/// </summary>
		public unsafe UnicodeStringHandle(char** _to_object, string _from_object)
		{
			_ip = Marshal.StringToHGlobalUni(_from_object);
			*_to_object = (char*)_ip;
		}

		private void Release()
		{
			// A zero handle, as produced for a null string, is left alone rather than passed to
			// FreeHGlobal.
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Release();
				return;
			}
			Release();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	internal class marshal_context : IDisposable
	{
		/// <summary>
		/// Objects that must outlive a marshalled call; each IDisposable entry is disposed when the
		/// context is.
		/// </summary>
		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		public marshal_context()
		{
		}

		private void ReleaseAll()
		{
			foreach (object item in _clean_up_list)
			{
				// Entries that are not IDisposable are skipped; disposable ones are released in
				// insertion order.
				if (item is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseAll();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
namespace Alviria.Revit.Utils
{
	internal class StringUtils
	{
		/// <summary>
		/// Copies the characters that Module1.GetAnsiChars exposes for the native string into a new
		/// managed string, reading up to the first null terminator. The native string keeps its own
		/// memory.
		/// </summary>
		public static unsafe string ToCliString(std.AnsiStdString* inputString)
		{
			return new string(Module1.GetAnsiChars((std.AnsiStringData*)inputString));
		}

		/// <summary>
		/// Wide-character counterpart of the overload above; the copy likewise stops at the first
		/// null character.
		/// </summary>
		public static unsafe string ToCliString(std.WideStdString* inputString)
		{
			return new string(Module1.GetWideChars((std.WideStringData*)inputString));
		}

		/// <summary>
		/// Returns the input unchanged when no file exists at that path; otherwise it appends a
		/// bracketed counter before the extension, in the same directory.
		/// </summary>
		public static string GetUniqueFilename(string inputFilename)
		{
			string filename = inputFilename;
			int number = 1;
			// Example: if C:\out\shot.png exists, it tries shot(1).png, then shot(2).png, and so
			// on, and returns the first name not found on disk.
			if (File.Exists(inputFilename))
			{
				string extension = Path.GetExtension(inputFilename);
				string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(inputFilename);
				string path = string.Format("{0}({1}){2}", fileNameWithoutExtension, number, extension);
				filename = Path.Combine(Path.GetDirectoryName(inputFilename), path);
				number++;
				// The counter was already advanced to 2 after the first candidate, so each pass
				// builds the next name until one is free.
				while (File.Exists(filename))
				{
					path = string.Format("{0}({1}){2}", fileNameWithoutExtension, number, extension);
					filename = Path.Combine(Path.GetDirectoryName(inputFilename), path);
					number++;
				}
			}
			return filename;
		}
	}
	internal class ArrayUtils
	{
	}
}
/// <summary>
/// Fixed English labels for shot overlays, compass points and the management panel. The fields are
/// static and not readonly, so any assignment changes the text for every later reader.
/// </summary>
internal class StringConstants
{
	public static string OVERLAY_CREATED_BY_PROPERTY_NAME = "Created by";

	public static string OVERLAY_CREATED_BY_PROPERTY_VALUE = "ObvaTix SunPath Camera plugin for Autodesk Revit";

	public static string OVERLAY_PROJECT_PROPERTY_NAME = "Project";

	public static string OVERLAY_VIEW_PROPERTY_NAME = "View";

	public static string OVERLAY_LOCATION_PROPERTY_NAME = "Location";

	public static string OVERLAY_TIME_SCALE_PROPERTY_NAME = "Solar time";

	public static string OVERLAY_CREATION_TIME_PROPERTY_NAME = "Creation date/time";

	public static string OVERLAY_CAMERA_POS_PROPERTY_NAME = "Camera position";

	public static string OVERLAY_CAMERA_DIRECTION_PROPERTY_NAME = "Camera direction";

	public static string OVERLAY_CAMERA_VIEW_UP_PROPERTY_NAME = "Camera view up";

	public static string NORTH_LABEL = "N";

	public static string SOUTH_LABEL = "S";

	public static string EAST_LABEL = "E";

	public static string WEST_LABEL = "W";

	public static string MANAGE_PANEL_SOLAR_MAP_EXPANDER_TITLE = "Solar map";

	public static string MANAGE_PANEL_SOLAR_MAP_LOCATION_PROPERTY_NAME = "Location";

	public static string MANAGE_PANEL_SOLAR_MAP_LOCATION_ITEM_FROM_PROJECT_NAME = "From project";

	public static string MANAGE_PANEL_SOLAR_MAP_LOCATION_ITEM_CUSTOM_NAME = "Custom";

	public static string MANAGE_PANEL_SOLAR_MAP_LATITUDE_PROPERTY_NAME = "Latitude";

	public static string MANAGE_PANEL_SOLAR_MAP_LONGITUDE_PROPERTY_NAME = "Longitude";

	public static string MANAGE_PANEL_SOLAR_MAP_TIME_TYPE_PROPERTY_NAME = "Solar time type";

	public static string MANAGE_PANEL_SOLAR_MAP_TIME_TYPE_VALUE_TRUE = "True";

	public static string MANAGE_PANEL_SOLAR_MAP_TIME_TYPE_VALUE_AVERAGE = "Average";

	public static string MANAGE_PANEL_SOLAR_MAP_TIME_TYPE_VALUE_LOCAL = "Local";

	public static string MANAGE_PANEL_SOLAR_MAP_PATH1_LABEL = "Sun path 1";

	public static string MANAGE_PANEL_SOLAR_MAP_PATH2_LABEL = "Sun path 2";

	public static string MANAGE_PANEL_SOLAR_MAP_PATH3_LABEL = "Sun path 3";

	public static string MANAGE_PANEL_SOLAR_MAP_PATH4_LABEL = "Sun path 4";

	public static string MANAGE_PANEL_SOLAR_MAP_PATH5_LABEL = "Sun path 5";

	public static string MANAGE_PANEL_CAMERA_EXPANDER_TITLE = "Camera";

	public static string MANAGE_PANEL_CAMERA_VIEW_UP_PROPERTY_NAME = "Up";

	public static string MANAGE_PANEL_CAMERA_VIEW_BY_NORMAL_PROPERTY_NAME = "By normal";

	public static string MANAGE_PANEL_CAMERA_FORMAT_PNG_PROPERTY_NAME = "PNG";

	public static string MANAGE_PANEL_CAMERA_FORMAT_SVG_PROPERTY_NAME = "SVG";

	public static string MANAGE_PANEL_CAMERA_FORMAT_REFLECT_X_PROPERTY_NAME = "Reflect X";

	public static string MANAGE_PANEL_CAMERA_CREATE_SUBSTRATE_PROPERTY_NAME = "Substrate";

	public static string MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_NAME = "Style";

	public static string MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_VALUE_DEFAULT = "Default";

	public static string MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_VALUE_DEFAULT_TOOLTIP = "Filled faces";

	public static string MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_VALUE_FRAME = "Frame";

	public static string MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_VALUE_FRAME_TOOLTIP = "Face edges only";

	public static string MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_VALUE_TRANSLUCENT = "Translucent";

	public static string MANAGE_PANEL_CAMERA_SHOT_STYLE_PROPERTY_VALUE_TRANSLUCENT_TOOLTIP = "See-through faces";

	public static string MANAGE_PANEL_CAMERA_OUTPUT_FOLDER_PROPERTY_NAME = "Output folder";

	public static string MANAGE_PANEL_CAMERA_CHOOSE_OUTPUT_FOLDER_BUTTON_TITLE = "Browse...";

	public static string MANAGE_PANEL_CAMERA_CHOOSE_OUTPUT_FOLDER_BUTTON_TOOLTIP = "Choose the output folder";

	public static string MANAGE_PANEL_CAMERA_SHOT_CONTEXT_EXPANDER_TITLE = "Context";

	public static string MANAGE_PANEL_SHOTPOINTS_EXPANDER_TITLE = "Shot points";

	public static string MANAGE_PANEL_SHOTPOINTS_VISABILITY_CHECKBOX_TEXT = "Show shot points";

	public static string MANAGE_PANEL_SHOTPOINTS_REMOVE_BUTTON_TOOLTIP = "Remove the view's shot points";

	public static string MANAGE_PANEL_SHOTPOINTS_SET_SHOTPOINT_BUTTON_TOOLTIP = "Set a shot point on a face";

	public static string MANAGE_PANEL_SHOTPOINTS_SET_MANY_SHOTPOINTS_BUTTON_TOOLTIP = "Set shot points until Esc";

	public static string MANAGE_PANEL_SHOT_EXPANDER_TITLE = "Shots";

	public static string MANAGE_PANEL_SHOT_STATUS_LABEL_PREFIX = "Status";

	public static string MANAGE_PANEL_SHOT_LAST_SHOT_BUTTON_TITLE = "Shot of the last shot point";

	public static string MANAGE_PANEL_SHOT_ALL_SHOTS_BUTTON_TITLE = "Choose shot points to shoot";

	public static string MANAGE_PANEL_SHOT_NEW_SHOTS_BUTTON_TITLE = "Shots of new shot points";

	public static string MANAGE_PANEL_SHOT_VIEW_SHOTS_BUTTON_TITLE = "View shots";

	public StringConstants()
	{
	}

	public static void Localize(string dictCode)
	{
	}

	public static void Localize()
	{
	}
}
namespace Alviria.Revit.ExtensibleStorage
{
	/// <summary>
	/// Singleton holding the extensible-storage schema for shot point entities; all access goes
	/// through Instance.
	/// </summary>
	public class EntitySchemaManager
	{
		/// <summary>
		/// Created during type initialization, so the schema lookup or build runs once, on first
		/// use of the class. If it throws, the type cannot be used afterwards.
		/// </summary>
		private static readonly EntitySchemaManager instance_ = new EntitySchemaManager();

		private Schema m_ShotpointEntitySchema;

		private Guid m_ShotpointEntitySchemaGUID;

		public Schema ShotpointEntitySchema
		{
			get
			{
				return m_ShotpointEntitySchema;
			}
			set
			{
				m_ShotpointEntitySchema = value;
			}
		}

		public Guid ShotpointEntitySchemaGUID
		{
			get
			{
				return m_ShotpointEntitySchemaGUID;
			}
			set
			{
				m_ShotpointEntitySchemaGUID = value;
			}
		}

		public static EntitySchemaManager Instance => instance_;

		/// <summary>
		/// Private and throwing, so a second instance can never be made by copying.
		/// </summary>
		private EntitySchemaManager(EntitySchemaManager other)
		{
			throw new InvalidOperationException("singleton cannot be copy-constructed");
		}

		private EntitySchemaManager()
		{
			InitShotpointEntitySchema();
		}

		private void InitShotpointEntitySchema()
		{
			m_ShotpointEntitySchemaGUID = new Guid("{D20C57EE-2B71-4759-86E3-D79BCB691A38}");
			// Looks up an already registered schema first, so one that exists in the session is
			// reused instead of being built again under the same GUID.
			m_ShotpointEntitySchema = Schema.Lookup(m_ShotpointEntitySchemaGUID);
			if (m_ShotpointEntitySchema == null)
			{
				SchemaBuilder schemaBuilder = new SchemaBuilder(m_ShotpointEntitySchemaGUID);
				// Public read and write access lets any add-in read and change entities of this
				// schema, not only the vendor's.
				schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
				schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
				schemaBuilder.SetVendorId("RevitSphericalShotsLib");
				schemaBuilder.SetSchemaName("RevitSphericalShotsLib_ElementWithAdvancedProperties");
				// Each map is keyed by a property name, with one map per value type: bool, int,
				// string and double.
				schemaBuilder.AddMapField("BoolProperties", typeof(string), typeof(bool));
				schemaBuilder.AddMapField("IntProperties", typeof(string), typeof(int));
				schemaBuilder.AddMapField("StringProperties", typeof(string), typeof(string));
				FieldBuilder fieldBuilder = schemaBuilder.AddMapField("DoubleProperties", typeof(string), typeof(double));
				// Revit requires a spec on double-valued fields; Custom stores the numbers without
				// a measurable unit.
				fieldBuilder.SetSpec(SpecTypeId.Custom);
				m_ShotpointEntitySchema = schemaBuilder.Finish();
			}
		}
	}
}
namespace Alviria.Revit.SphericalShotsAPI
{
	/// <summary>
	/// Settings for a new shot point, where position, direction and up vector are Revit XYZ values
	/// in internal units.
	/// </summary>
	public class ShotpointCreationOptions
	{
		private string m_ShotpointName;

		private string m_ShotpointComment;

		private string m_ShotpointContext;

		private int m_ProjectionType;

		private View m_ShotpointView;

		private XYZ m_ShotpointPosition;

		private XYZ m_ShotpointDirection;

		private XYZ m_ShotpointViewUp;

		public string Name
		{
			get
			{
				return m_ShotpointName;
			}
			set
			{
				m_ShotpointName = value;
			}
		}

		public string Comment
		{
			get
			{
				return m_ShotpointComment;
			}
			set
			{
				m_ShotpointComment = value;
			}
		}

		public string Context
		{
			get
			{
				return m_ShotpointContext;
			}
			set
			{
				m_ShotpointContext = value;
			}
		}

		public int Projection
		{
			get
			{
				return m_ProjectionType;
			}
			set
			{
				m_ProjectionType = value;
			}
		}

		public View View
		{
			get
			{
				return m_ShotpointView;
			}
			set
			{
				m_ShotpointView = value;
			}
		}

		public XYZ Position
		{
			get
			{
				return m_ShotpointPosition;
			}
			set
			{
				m_ShotpointPosition = value;
			}
		}

		public XYZ Direction
		{
			get
			{
				return m_ShotpointDirection;
			}
			set
			{
				m_ShotpointDirection = value;
			}
		}

		public XYZ ViewUp
		{
			get
			{
				return m_ShotpointViewUp;
			}
			set
			{
				m_ShotpointViewUp = value;
			}
		}

		/// <summary>
		/// Defaults: a fixed name, an empty comment and context, a circular projection and no view.
		/// The point sits at the origin, looks along +Z and has +Y as its up vector.
		/// </summary>
		public ShotpointCreationOptions()
		{
			m_ShotpointName = "new_spherical_shotpoint";
			m_ShotpointComment = string.Empty;
			m_ShotpointContext = string.Empty;
			m_ProjectionType = ShotpointProjection.Circular;
			m_ShotpointView = null;
			m_ShotpointPosition = new XYZ(0.0, 0.0, 0.0);
			m_ShotpointDirection = new XYZ(0.0, 0.0, 1.0);
			m_ShotpointViewUp = new XYZ(0.0, 1.0, 0.0);
		}
	}
	/// <summary>
	/// Turns the visible faces of a view into a native SnapshotLib scene, optionally colouring
	/// faces by a numeric property and a stepped colour scale.
	/// </summary>
	public class SceneCreator
	{
		private unsafe SnapshotLib.Scene.Scene3D* m_Scene;

		private unsafe SnapshotLib.Scene.Objects* m_Objects;

		private unsafe SnapshotLib.Geometry.Points3d* m_Points;

		private unsafe SnapshotLib.Base.Brushes* m_Brushes;

		private string m_DisplayScaleName;

		private string m_DisplayPropertyName;

		/// <summary>
		/// Maps a threshold to a colour; GetDisplayColor picks an entry by these keys.
		/// </summary>
		private Dictionary<double, Color> m_DisplayScale;

		/// <summary>
		/// Returns the raw native scene pointer, not a managed wrapper.
		/// </summary>
		public unsafe void* getScene()
		{
			return m_Scene;
		}

		public void setDisplayPropertyName(string displayPropertyName)
		{
			m_DisplayPropertyName = displayPropertyName;
		}

		/// <summary>
		/// Keeps the caller's dictionary itself rather than a copy, so later changes to it affect
		/// the next createScene.
		/// </summary>
		public void setDisplayScale(string scaleName, Dictionary<double, Color> displayScale)
		{
			m_DisplayScaleName = scaleName;
			m_DisplayScale = displayScale;
		}

		/// <summary>
		/// Native scene pointers start null and getScene returns null until createScene builds one.
		/// </summary>
		public unsafe SceneCreator()
		{
			m_Scene = null;
			m_Objects = null;
			m_Points = null;
			m_Brushes = null;
			m_DisplayScaleName = string.Empty;
			m_DisplayPropertyName = string.Empty;
			m_DisplayScale = new Dictionary<double, Color>();
		}

		/// <summary>
		/// Builds the scene from the faces of what the view shows: their triangles, the edges to
		/// leave out, and a brush for each triangle. Shot point markers are not part of it.
		/// </summary>
		public unsafe void createScene(View view)
		{
			Document document = view.Document;
			RevitGeometryConverter geometryConverter = new RevitGeometryConverter();
			RevitFaceConverter faceConverter = new RevitFaceConverter(document, geometryConverter);
			Options options = new Options();
			// Geometry is extracted as it appears in this view, with references computed on the
			// faces.
			options.View = view;
			options.ComputeReferences = true;
			// Restricting the collector to the view's id yields only elements visible in that
			// view.
			FilteredElementCollector collector = new FilteredElementCollector(document, view.Id);
			foreach (Element element in collector.ToElements())
			{
				// Shot point markers are DirectShapes, and they are left out so they do not appear
				// in the scene.
				if (element is DirectShape shape && Shotpoint.IsShotpoint(shape))
				{
					continue;
				}
				// Elements without geometry in this view return null and are skipped.
				GeometryElement geometry = element.get_Geometry(options);
				if (geometry == null)
				{
					continue;
				}
				foreach (GeometryObject geometryObject in geometry)
				{
					// Only objects that are Solid at the top level of the geometry are converted;
					// curves, instances and other kinds are passed over.
					if (geometryObject is Solid solid)
					{
						foreach (Face face in solid.Faces)
						{
							faceConverter.convertFace(face);
						}
					}
				}
			}
			collector.Dispose();

			// Points are copied in the order getPoints yields them, and the triangles below refer
			// to them through getPointIndex, so the two orders must agree.
			m_Points = SnapshotLib.Geometry.Points3d.create();
			foreach (AdvancedXYZ point in geometryConverter.getPoints())
			{
				m_Points->add(point.X, point.Y, point.Z);
			}
			Dictionary<ElementId, Color> materialColors = new Dictionary<ElementId, Color>();
			foreach (ElementId materialId in geometryConverter.getMaterialIds())
			{
				Material material = document.GetElement(materialId) as Material;
				// A material id that does not resolve to a Material, for example an invalid id,
				// falls back to mid grey (128, 128, 128).
				materialColors.Add(materialId, material?.Color ?? new Color(128, 128, 128));
			}
			m_Brushes = SnapshotLib.Base.Brushes.create();
			m_Objects = SnapshotLib.Scene.Objects.create();
			// Each entry maps a face key to its region ids, and each region becomes one triangle.
			foreach (KeyValuePair<int, List<int>> face in faceConverter.getFaces())
			{
				// When the face has no property set, properties is left null and the material
				// colour is used.
				faceConverter.getProperties().TryGetValue(face.Key, out Dictionary<string, double> properties);
				foreach (int regionId in face.Value)
				{
					Color color = materialColors[faceConverter.getMaterials()[regionId]];
					// The scale colour replaces the material colour only when a property name is
					// set, the scale has entries and this face carries that property.
					if (m_DisplayPropertyName != string.Empty && m_DisplayScale.Count > 0 && properties != null && properties.TryGetValue(m_DisplayPropertyName, out double value))
					{
						color = GetDisplayColor(value);
					}
					// A new brush is added for every triangle, so the brush count equals the
					// triangle count even when colours repeat.
					int brush = m_Brushes->add(color.Red, color.Green, color.Blue);
					int excludedEdges = 0;
					foreach (int edge in faceConverter.getRegionsExcludedEdges()[regionId])
					{
						// Edges are numbered from 1 and map to bits: excluding edges 1 and 3 gives
						// 1 | 4 = 5.
						excludedEdges |= 1 << (edge - 1);
					}
					// Only the first three points of a region are used as the triangle's corners.
					List<AdvancedXYZ> region = faceConverter.getRegions()[regionId];
					m_Objects->addTriangle(geometryConverter.getPointIndex(region[0]), geometryConverter.getPointIndex(region[1]), geometryConverter.getPointIndex(region[2]), brush, excludedEdges);
				}
			}
			// The scene is built over the three native collections filled above, so they must be
			// complete before this call.
			m_Scene = SnapshotLib.Scene.Scene3D.create(m_Points, m_Objects, m_Brushes);
		}

		/// <summary>
		/// The colour of the highest step of the scale not above the value; the lowest step's colour
		/// below them all.
		/// </summary>
		private Color GetDisplayColor(double value)
		{
			// The keys are sorted on every call, so dictionary order does not matter.
			List<double> steps = new List<double>(m_DisplayScale.Keys);
			steps.Sort();
			// Starting at the lowest key means a value below every step, or NaN (which fails every
			// comparison), gets the lowest colour.
			double step = steps[0];
			// Example: for steps 0, 10 and 20, a value of 15 passes 0 and 10 but not 20, so it
			// gets the colour of 10, while 20 gets the colour of 20.
			foreach (double s in steps)
			{
				if (s <= value)
				{
					step = s;
				}
			}
			return m_DisplayScale[step];
		}
	}
}
