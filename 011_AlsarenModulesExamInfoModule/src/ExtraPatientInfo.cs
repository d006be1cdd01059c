using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Models.Base;

namespace Alsaren.Modules.ExamInfoModule
{
    public class ExtraPatientInfo
    {
        private readonly Dictionary<string, PatientParameterBase> _dictionary = new Dictionary<string, PatientParameterBase>();

        /// <summary>
        /// Registering an existing key logs a warning and overwrites the old parameter; the last
        /// registration wins.
        /// </summary>
        public void RegisterParameter(string paraKey, PatientParameterBase parameter)
        {
            if (_dictionary.ContainsKey(paraKey))
            {
                Logger.WriteLineWarning("Warning, patient extra info with key '{0}' already exists, will be replaced", paraKey);
            }

            _dictionary[paraKey] = parameter;
        }

        /// <summary>
        /// Try to find the patient parameter by the key and cast it to the type you speicified
        /// If fail, a execption will be raised
        /// </summary>
        public T GetItem<T>(string key) where T : PatientParameterBase
        {
            try
            {
                // A missing key yields null, and casting null to T succeeds, so this returns null
                // rather than throwing; only a wrong type throws InvalidCastException.
                return (T)GetItem(key);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("GetItem({0}) Failed. ex:{1}", key, ex.Message);
                // Rethrows the original exception after logging so callers keep the stack trace.
                throw;
            }
        }

        /// <summary>
        /// Return false, if not find the key or the item is not the correct type
        /// </summary>
        public bool TryGetItem<T>(string key, out T value) where T : PatientParameterBase
        {
            PatientParameterBase valueBase;
            if (TryGetItem(key, out valueBase) && (valueBase == null || valueBase is T))
            {
                // The type was checked above, so this cast cannot throw.
                value = (T)valueBase;
                return true;
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// Return false, if not find the key
        /// </summary>
        public bool TryGetItem(string key, out PatientParameterBase value)
        {
            // Null or empty keys are treated as not found instead of letting the dictionary throw
            // on null.
            if (!string.IsNullOrEmpty(key))
            {
                PatientParameterBase parameterValue;
                if (_dictionary.TryGetValue(key, out parameterValue))
                {
                    value = parameterValue;
                    return true;
                }
            }

            value = null;
            return false;
        }

        /// <summary>
        /// return null if not found the key
        /// </summary>
        public PatientParameterBase GetItem(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            return _dictionary.ContainsKey(key) ? _dictionary[key] : null;
        }

        public PatientParameterBase[] GetParameters()
        {
            // Returns a snapshot array; later registrations do not change it.
            return _dictionary.Values.ToArray();
        }
    }
}
