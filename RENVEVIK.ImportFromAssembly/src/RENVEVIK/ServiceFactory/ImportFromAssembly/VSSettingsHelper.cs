using System;
using System.Globalization;
using Microsoft.VisualStudio.Modeling;
using Microsoft.VisualStudio.Settings;

namespace RENVEVIK.ServiceFactory.ImportFromAssembly
{
    /// <summary>
    /// Keeps settings in the designer's settings store, under a collection that is shared by all
    /// projects or followed by the unique name of the project that contains the model.
    /// </summary>
    public class VSSettingsHelper
    {
        private readonly WritableSettingsStore _settingsStore;
        private readonly string _collectionPath;

        public VSSettingsHelper(Store store, string collection, bool sharedByAllProjects)
        {
            _settingsStore = (WritableSettingsStore)store.GetService(typeof(WritableSettingsStore));
            EnvDTE.ProjectItem projectItem = store.GetService(typeof(EnvDTE.ProjectItem)) as EnvDTE.ProjectItem;
            _collectionPath = sharedByAllProjects || projectItem == null
                ? collection
                : collection + "\\" + projectItem.ContainingProject.UniqueName;
        }

        public void Set<T>(string name, T value)
        {
            _settingsStore.SetString(_collectionPath, name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public bool TryGet<T>(string name, out T value)
        {
            if (_settingsStore.PropertyExists(_collectionPath, name))
            {
                value = (T)Convert.ChangeType(_settingsStore.GetString(_collectionPath, name), typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
