namespace RENVEVIK.ServiceFactory.ImportFromAssembly
{
    using System;
    using System.Linq;

    /// <summary>
    /// A plain settings holder: every flag starts as false and both names start as null until set,
    /// so a new instance changes nothing in the model and only interfaces are imported.
    /// </summary>
    public class ImportFromAssembyOptions
    {
        /// <summary>
        /// Indicates whether or not the settings should be overwritten for
        /// existing elements in the model
        /// </summary>
        public bool OverwriteSettingsForExistingElements { get; set; }

        /// <summary>
        /// Indicates whether existing operations that are not found in source
        /// assembly should be removed from model.
        /// </summary>
        public bool RemoveInexistentOperations { get; set; }

        /// <summary>
        /// Indicates whether or not non referenced messages should be removed
        /// from model.
        /// </summary>
        public bool RemoveUnreferencedMessages { get; set; }

        /// <summary>
        /// Generates a custom dummy request message for every method that has
        /// no parameters. Default is false which would result in messages without
        /// parameters for those methods.
        /// </summary>
        public bool GenerateDummyRequestForMethodsWithoutParameters { get; set; }

        /// <summary>
        /// Sets the reply action to the same value as the action.
        /// </summary>
        public bool SetReplyActionSameAsAction { get; set; }

        /// <summary>
        /// Sets operations to one-way if they have no response messages.
        /// </summary>
        public bool SetIsOneWayDependingOnResponse { get; set; }

        /// <summary>
        /// Sets the IsWrapped property depending on the part count of the message. If less than two
        /// parts is found the IsWrapped is set to true otherwise false.
        /// </summary>
        public bool SetIsWrappedDependingOnMessagePartCount { get; set; }

        /// <summary>
        /// The name of the data contracts file.
        /// </summary>
        public string DataContractsFileName { get; set; }

        /// <summary>
        /// The name of the fault to add to all the operations
        /// </summary>
        public string FaultContractName { get; set; }

        /// <summary>
        /// By default only interface types are selected for import, so classes, structs and enums
        /// are skipped unless a different selector is assigned. The field is protected so derived
        /// option classes can start from another rule.
        /// </summary>
        protected Func<Type, bool> _typeSelectorMethod = myType => myType.IsInterface;

        /// <summary>
        /// Selection function that returns TRUE if user wants to import (generate) a given type
        /// </summary>
        public Func<Type, bool> TypeSelectorMethod
        {
            get
            {
                return _typeSelectorMethod;
            }
            set
            {
                // Assigning replaces the default interface-only rule for this options instance;
                // the value is stored as given.
                _typeSelectorMethod = value;
            }
        }
    }
}
