/*
 * Builds a service contract's operations and messages from the public methods of a type loaded out
 * of an assembly file. ImportOperationsFromDataType resets counters and errors, finds the
 * contract, loads the type through a file-copying loader kept until Dispose, and optionally opens
 * a data contract model. Then, in one transaction, ImportOperation turns each method into an
 * operation, ImportMessage makes its request and response messages, and ImportMessagePart makes
 * their parts. Each imported element passes through Imported, which updates the counts and raises
 * ElementImported. Options held in fields for the length of the call steer overwriting, faults and
 * clean-up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Modeling.Common;
using Microsoft.Practices.ServiceFactory.ServiceContracts;
using Microsoft.VisualStudio.Modeling;
using Microsoft.VisualStudio.Modeling.Integration;
using RENVEVIK.Reflection;

namespace RENVEVIK.ServiceFactory.ImportFromAssembly
{
    /// <summary>
    /// Imports the public methods of a CLR type as operations and messages of a service contract.
    /// </summary>
    public class ImportFromAssembly : IDisposable
    {
        /// <summary>
        /// Types other than CLR primitives that become primitive message parts instead of needing a
        /// data contract.
        /// </summary>
        private static readonly Type[] PrimitiveTypes =
        {
            typeof(string), typeof(decimal), typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan), typeof(Guid), typeof(Uri), typeof(byte[])
        };

        private readonly List<string> _errorMessages = new List<string>();
        private FileCopyAssemblyLoader _loader;
        private Store _store;
        private ServiceContractModel _model;
        private ImportFromAssembyOptions _options;
        private ModelBusReference _dataContractModelReference;

        public event EventHandler<EventArgs<string>> ElementImported;

        public IEnumerable<string> ErrorMessages { get { return _errorMessages; } }

        public int CreatedCount { get; private set; }

        public int UpdatedCount { get; private set; }

        public int ImportedCount { get; private set; }

        /// <summary>
        /// Creates or updates the operations and messages of the service contract from the methods
        /// of the type. Warnings are kept in ErrorMessages and the import goes on; after an error
        /// nothing in the model changes.
        /// </summary>
        public void ImportOperationsFromDataType(Store store, string serviceContractName, string assemblyFileName, string typeName, ImportFromAssembyOptions options)
        {
            // Per-call state is reset first, so the counts and messages describe only this import
            // and a data contract reference from an earlier call is not reused.
            _errorMessages.Clear();
            CreatedCount = UpdatedCount = ImportedCount = 0;
            _store = store;
            _options = options;
            _dataContractModelReference = null;
            try
            {
                _model = ServiceFactoryModelHelper.GetServiceContractModel(store);
                ServiceContract serviceContract = ServiceFactoryModelHelper.GetServiceContract(store, serviceContractName);
                // A missing contract or type ends the import with one error, before any
                // transaction starts.
                if (serviceContract == null)
                {
                    _errorMessages.Add(string.Format(Resources.Error_ServiceContractNotFound, serviceContractName, _model.Name));
                    return;
                }
                // The loader is created on first use and kept for later imports until Dispose.
                if (_loader == null)
                {
                    _loader = CreateLoader();
                }
                Type type = _loader.LoadAssembly(assemblyFileName).GetType(typeName);
                if (type == null)
                {
                    _errorMessages.Add(string.Format(Resources.Error_TypeNotFoundInAssembly, typeName, assemblyFileName));
                    return;
                }
                // Without an existing data contracts file the reference stays null, so every data
                // contract part and every fault becomes a warning.
                if (!string.IsNullOrEmpty(options.DataContractsFileName) && File.Exists(options.DataContractsFileName))
                {
                    _dataContractModelReference = ServiceFactoryModelHelper.LoadDataContractModelReference(store, options.DataContractsFileName);
                }

                // An exception before Commit leaves the transaction uncommitted, so disposing it
                // rolls back every change made so far.
                using (Transaction transaction = store.TransactionManager.BeginTransaction("Import operations from assembly"))
                {
                    List<MethodInfo> methods = GetMethods(type);
                    foreach (MethodInfo method in methods)
                    {
                        ImportOperation(serviceContract, method);
                    }
                    if (options.RemoveInexistentOperations)
                    {
                        // Operations are matched to methods by name only, so an operation survives
                        // if any overload keeps its name.
                        foreach (Operation operation in serviceContract.Operations.Where(o => !methods.Any(m => m.Name == o.Name)))
                        {
                            operation.Delete();
                        }
                    }
                    if (options.RemoveUnreferencedMessages)
                    {
                        // A message counts as used if any operation in the whole model, not only
                        // in this contract, has it as request or response.
                        foreach (MessageBase message in _model.Messages.Where(m => !_model.Operations.Any(o => o.Request == m || o.Response == m)))
                        {
                            message.Delete();
                        }
                    }
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                _errorMessages.Add(ex.Message);
            }
        }

        /// <summary>
        /// The exported types of the assembly that the selector takes.
        /// </summary>
        public static IEnumerable<Type> GetDataTypesToImportFrom(string assemblyFilePath, Func<Type, bool> typeSelector)
        {
            // ToList runs the selector while the loader is still alive, before it is disposed.
            using (FileCopyAssemblyLoader loader = CreateLoader())
            {
                return loader.LoadAssembly(assemblyFilePath).GetExportedTypes().Where(typeSelector).ToList();
            }
        }

        /// <summary>
        /// The name of an interface without its leading "I", else the type's name.
        /// </summary>
        public static string GetServiceContractNameFromTypeName(Type type)
        {
            return type.IsInterface && type.Name.Length > 1 && type.Name.StartsWith("I") ? type.Name.Substring(1) : type.Name;
        }

        public void Dispose()
        {
            if (_loader != null)
            {
                _loader.Dispose();
                _loader = null;
            }
        }

        private static FileCopyAssemblyLoader CreateLoader()
        {
            // The working directory lives under the system temp path, through the format kept in
            // the resources.
            return new FileCopyAssemblyLoader { WorkingDirectoryRoot = string.Format(Resources.Const_TempDirectory, Path.GetTempPath()) };
        }

        /// <summary>
        /// Public methods, those of the extended interfaces too, without property and event accessors.
        /// </summary>
        private static List<MethodInfo> GetMethods(Type type)
        {
            // An interface's GetMethods omits inherited interface methods, so each base interface
            // is added; a class already returns its inherited public methods.
            IEnumerable<Type> types = type.IsInterface ? new[] { type }.Concat(type.GetInterfaces()) : new[] { type };
            return types.SelectMany(t => t.GetMethods())
                .Where(m => !m.IsSpecialName && m.DeclaringType != typeof(object))
                .ToList();
        }

        private void ImportOperation(ServiceContract serviceContract, MethodInfo method)
        {
            // Overloads map to the same operation by name; after the first overload creates it,
            // later ones change it only when overwriting is on.
            Operation operation = serviceContract.Operations.Find(o => o.Name == method.Name);
            bool created = operation == null;
            if (created)
            {
                operation = (Operation)_store.ElementFactory.CreateElement(Operation.DomainClassId);
                operation.Name = method.Name;
                serviceContract.Operations.Add(operation);
                _model.Operations.Add(operation);
            }
            ParameterInfo[] parameters = method.GetParameters();
            // Request parts are every parameter not marked out, ref ones included, and response
            // parts are every by-ref parameter. For int Add(int a, ref int b, out int c), the
            // request holds a and b and the response holds AddResult, b and c.
            var requestParts = parameters.Where(p => !p.IsOut)
                .Select(p => new KeyValuePair<string, Type>(p.Name, p.ParameterType)).ToList();
            var responseParts = parameters.Where(p => p.ParameterType.IsByRef)
                .Select(p => new KeyValuePair<string, Type>(p.Name, p.ParameterType)).ToList();
            if (method.ReturnType != typeof(void))
            {
                // The return value goes first in the response and is named after the method.
                responseParts.Insert(0, new KeyValuePair<string, Type>(method.Name + "Result", method.ReturnType));
            }
            // A method without request parts gets a request message only when the dummy-request
            // option is on. A method without response parts never gets a response, which makes the
            // operation one-way when SetIsOneWayDependingOnResponse is set.
            MessageBase request = requestParts.Count > 0 || _options.GenerateDummyRequestForMethodsWithoutParameters
                ? ImportMessage(method.Name + "Request", serviceContract.Namespace, requestParts) : null;
            MessageBase response = responseParts.Count > 0
                ? ImportMessage(method.Name + "Response", serviceContract.Namespace, responseParts) : null;

            if (created || _options.OverwriteSettingsForExistingElements)
            {
                // With namespace N, contract Orders and method Get, the action is N/Orders/Get.
                operation.Action = serviceContract.Namespace + "/" + serviceContract.Name + "/" + method.Name;
                operation.Request = request;
                operation.Response = response;
                if (_options.SetReplyActionSameAsAction)
                {
                    operation.ReplyAction = operation.Action;
                }
                if (_options.SetIsOneWayDependingOnResponse)
                {
                    operation.IsOneWay = response == null;
                }
                if (!string.IsNullOrEmpty(_options.FaultContractName))
                {
                    ImportFault(operation);
                }
            }
            Imported(operation.Name, created);
        }

        private void ImportFault(Operation operation)
        {
            // The fault contract is resolved by name in the loaded data contract model; if no
            // model is loaded or nothing matches, a warning is recorded and the operation keeps
            // its faults.
            ModelBusReference faultContract = _dataContractModelReference == null ? null
                : ServiceFactoryModelHelper.LoadDataContractReference(_store, _dataContractModelReference, _options.FaultContractName);
            if (faultContract == null)
            {
                _errorMessages.Add(string.Format(Resources.Warning_CouldNotResolveFaultContract, _options.FaultContractName, operation.Name));
                return;
            }
            // Removing same-named faults first keeps a reimport from adding duplicates.
            foreach (Fault existing in operation.Faults.Where(f => f.Name == _options.FaultContractName))
            {
                existing.Delete();
            }
            DataContractFault fault = (DataContractFault)_store.ElementFactory.CreateElement(DataContractFault.DomainClassId);
            fault.Name = _options.FaultContractName;
            fault.Type = faultContract;
            operation.Faults.Add(fault);
        }

        private MessageBase ImportMessage(string name, string ns, List<KeyValuePair<string, Type>> parts)
        {
            // Messages are found by name across the model; an existing one of another MessageBase
            // kind is returned as it is, with its parts left alone.
            MessageBase existing = _model.Messages.Find(m => m.Name == name);
            Message message = existing as Message;
            bool created = existing == null;
            if (created)
            {
                message = (Message)_store.ElementFactory.CreateElement(Message.DomainClassId);
                message.Name = name;
                message.Namespace = ns;
                _model.Messages.Add(message);
            }
            // Existing parts are removed before the new ones are added, so the message holds only
            // the current parameters.
            if (message != null && (created || _options.OverwriteSettingsForExistingElements))
            {
                foreach (MessagePart part in message.MessageParts)
                {
                    part.Delete();
                }
                foreach (KeyValuePair<string, Type> part in parts)
                {
                    ImportMessagePart(message, part.Key, part.Value);
                }
                if (_options.SetIsWrappedDependingOnMessagePartCount)
                {
                    // Zero or one part makes the message wrapped; two or more parts leave it
                    // unwrapped.
                    message.IsWrapped = message.MessageParts.Count < 2;
                }
            }
            // The message counts as imported even when its settings were left unchanged.
            Imported(name, created);
            return existing ?? message;
        }

        private void ImportMessagePart(Message message, string name, Type type)
        {
            // By-ref and nullable wrappers are stripped, so a ref int? parameter becomes a
            // System.Int32 part.
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsPrimitive || PrimitiveTypes.Contains(type))
            {
                PrimitiveMessagePart part = (PrimitiveMessagePart)_store.ElementFactory.CreateElement(PrimitiveMessagePart.DomainClassId);
                part.Name = name;
                part.Type = type.FullName;
                message.MessageParts.Add(part);
                return;
            }
            // Interfaces never resolve; other types are looked up by simple name in the data
            // contract model, and if that fails the part is skipped with a warning.
            ModelBusReference dataContract = type.IsInterface || _dataContractModelReference == null ? null
                : ServiceFactoryModelHelper.LoadDataContractReference(_store, _dataContractModelReference, type.Name);
            if (dataContract == null)
            {
                _errorMessages.Add(string.Format(Resources.Warning_TypeCanNotBeUsedAsMessagePart, type.FullName));
                return;
            }
            DataContractMessagePart dataContractPart = (DataContractMessagePart)_store.ElementFactory.CreateElement(DataContractMessagePart.DomainClassId);
            dataContractPart.Name = name;
            dataContractPart.Type = dataContract;
            message.MessageParts.Add(dataContractPart);
        }

        /// <summary>
        /// Every call adds to ImportedCount, while an existing element adds to UpdatedCount only
        /// when overwriting is on, which is when it was actually changed.
        /// </summary>
        private void Imported(string name, bool created)
        {
            ImportedCount++;
            if (created)
            {
                CreatedCount++;
            }
            else if (_options.OverwriteSettingsForExistingElements)
            {
                UpdatedCount++;
            }
            if (ElementImported != null)
            {
                ElementImported(this, new EventArgs<string>(name));
            }
        }
    }
}
