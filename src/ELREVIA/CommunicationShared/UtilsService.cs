using _3S.ElreVia.AlarmConfigurationObjects;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;
using System;

namespace ELREVIA.CommunicationShared
{
    /// <summary>
    /// Static methods for various services.
    /// </summary>
    internal static class UtilsService
    {
        /// <summary>
        /// Checks wether lhv is of type rhv, or is derived from rhv.
        /// </summary>
        /// <param name="lhv">left hand value</param>
        /// <param name="rhv">right hand value</param>
        /// <returns>true if lhv equals rhv or lhv is derived from rhv; 
        /// otherwise false</returns>
        internal static bool IsOfType(Type lhv, Type rhv)
        {
            // IsAssignableFrom already returns true for identical types, so the Equals check does
            // not change the result. A null on either side always gives false.
            return lhv != null && rhv != null && (rhv.IsAssignableFrom(lhv) || rhv.Equals(lhv));
        }

        /// <summary>
        /// Checks wether the meta object is of type type, or is derived from type.
        /// </summary>
        /// <param name="metaObject">the meta object </param>
        /// <param name="type">the type to check</param>
        /// <returns>true if the object is of type type; otherwise false</returns>
        internal static bool IsOfType(IMetaObject metaObject, Type type)
        {
            // If the meta object or its Object is null, the type is null and the result is false.
            return IsOfType(metaObject?.Object?.GetType(), type);
        }

        /// <summary>
        /// Gets whether the meta object is an AlarmConfiguration.
        /// </summary>
        /// <param name="metaObject"></param>
        /// <returns></returns>
        internal static bool IsAlarmConfiguration(IMetaObject metaObject)
        {
            return IsOfType(metaObject, typeof(IAlarmConfigurationObject));
        }

        /// <summary>
        /// Gets whether the meta object is an AlarmGroup.
        /// </summary>
        /// <param name="metaObject"></param>
        /// <returns></returns>
        internal static bool IsAlarmGroup(IMetaObject metaObject)
        {
            return IsOfType(metaObject, typeof(IAlarmGroupObject));
        }
        /// <summary>
        /// Gets whether the object is an AlarmGroup.
        /// </summary>
        /// <param name="projectHandle"></param>
        /// <param name="objectGuid"></param>
        /// <param name="ObjectMgr"></param>
        /// <returns></returns>
        internal static bool IsAlarmGroup(int projectHandle, Guid objectGuid, IObjectManager8 ObjectMgr)
        {
            bool bRet = false;
            // ExistsObject is checked first, so GetObjectToRead is only called for an object
            // present in the project. A missing object gives false.
            if (ObjectMgr.ExistsObject(projectHandle, objectGuid))
            {
                IMetaObject metaObject = ObjectMgr.GetObjectToRead(projectHandle, objectGuid);
                bRet = metaObject != null && IsOfType(metaObject, typeof(IAlarmGroupObject));
            }

            return bRet;
        }

        /// <summary>
        /// Gets whether the object is an AlarmGroup.
        /// </summary>
        /// <param name="objectGuid"></param>
        /// <param name="Engine"></param>
        /// <param name="ObjectMgr"></param>
        /// <returns></returns>
        internal static bool IsAlarmGroup(Guid objectGuid, IEngine9 Engine, IObjectManager8 ObjectMgr)
        {
            // Each step of the chain may be null. Any null there means there is no handle, which
            // is treated as an error.
            int? nProjectHandle = Engine?.Projects?.PrimaryProject?.Handle;
            if (!nProjectHandle.HasValue)
            {
                throw new InvalidOperationException("No primary project loaded.");
            }
            return IsAlarmGroup(nProjectHandle.Value, objectGuid, ObjectMgr);
        }

        /// <summary>
        /// Returns the name of an object by GUID. If the object does not exist, GUID is returned.
        /// </summary>
        /// <param name="objectGuid"></param>
        /// <param name="Engine"></param>
        /// <param name="ObjectMgr"></param>
        /// <returns></returns>
        internal static string GetObjectName(Guid objectGuid, IEngine9 Engine, IObjectManager8 ObjectMgr)
        {
            // The GUID text is the fallback name. It is returned when there is no primary project,
            // when the object does not exist, or when the read returns null.
            string strObjectName = objectGuid.ToString();
            int? nProjectHandle = Engine?.Projects?.PrimaryProject?.Handle;
            if (nProjectHandle.HasValue && ObjectMgr.ExistsObject(nProjectHandle.Value, objectGuid))
            {
                IMetaObject metaObject = ObjectMgr.GetObjectToRead(nProjectHandle.Value, objectGuid);
                if (metaObject != null)
                {
                    strObjectName = metaObject.Name;
                }
            }

            return strObjectName;
        }

        /// <summary>
        /// Returns the GUID of the AlarmManager that holds the alarm group.
        /// </summary>
        /// <param name="alarmGroupObject"></param>
        /// <param name="objectMgr"></param>
        /// <returns></returns>
        internal static Guid GetAlarmManagerGuid(IAlarmGroupObject alarmGroupObject, IObjectManager objectMgr)
        {
            // If the group or its MetaObject is null, both arguments are null and the result is
            // Guid.Empty.
            return GetAlarmManagerGuid(alarmGroupObject?.MetaObject?.ProjectHandle, alarmGroupObject?.MetaObject?.ObjectGuid, objectMgr);
        }

        /// <summary>
        /// Returns the GUID of the AlarmManager that holds the alarm group.
        /// </summary>
        /// <param name="projectHandle"></param>
        /// <param name="objectGuid"></param>
        /// <param name="objectMgr"></param>
        /// <returns></returns>
        internal static Guid GetAlarmManagerGuid(int? projectHandle, Guid? objectGuid, IObjectManager objectMgr)
        {
            // Guid.Empty means no alarm configuration was found, or the input was incomplete or
            // referred to a missing object.
            Guid retVal = Guid.Empty;

            if (projectHandle.HasValue && objectGuid.HasValue)
            {
                IMetaObject metaObject = null;
                if (objectMgr.ExistsObject(projectHandle.Value, objectGuid.Value))
                {
                    metaObject = objectMgr.GetObjectToRead(projectHandle.Value, objectGuid.Value);
                }
                // The walk moves upward through parents, starting with the group's parent, so the
                // object passed in is never tested itself. It stops at the first alarm
                // configuration, or when a parent read yields null.
                while(metaObject != null)
                {
                    metaObject = objectMgr.GetObjectToRead(projectHandle.Value, metaObject.ParentObjectGuid);
                    // IsAlarmConfiguration returns false for a null meta object, so a null parent
                    // ends the loop without throwing here.
                    if (IsAlarmConfiguration(metaObject))
                    {
                        retVal = metaObject.ObjectGuid;
                        break;
                    }
                }
            }
            return retVal;
        }
    }
}
