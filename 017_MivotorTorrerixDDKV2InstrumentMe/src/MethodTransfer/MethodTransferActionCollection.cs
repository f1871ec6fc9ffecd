/*
 * Keeps two lists of transfer actions in step. This object holds the caller's actions, and the
 * outer collection it is given holds one MethodTransferActionWrapper for each of them, because
 * that collection takes only its own action type. The constructor rebuilds the local list from
 * wrappers already in the outer collection, and AddAction, RemoveAction and RemoveAll change both
 * lists together. The AddPropertyStepAction overloads skip the local list: they unwrap the
 * property to its inner symbol, convert the time and pass everything to the outer collection.
 * MethodTransferHelpers maps three enum types one to one between the two layers.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.MethodTransfer
{
    /// <summary>
    /// describes the actions to transfer
    /// </summary>
    internal class MethodTransferActionCollection : List<IMethodTransferAction>
    , IMethodTransferActionCollection
    {
        /// <summary>
        /// The list to wraps
        /// </summary>
        private readonly Torrerix.InstrumentMethod.Interfaces.MethodTransfer.IMethodTransferActionCollection m_List;

        /// <summary>
        /// creates a new instance of MethodTransferActionCollection
        /// </summary>
        /// <param name="list"></param>
        public MethodTransferActionCollection(Torrerix.InstrumentMethod.Interfaces.MethodTransfer.IMethodTransferActionCollection list)
        {
            // The outer collection is kept so that each later change can be mirrored into it. Only
            // wrapper items are pulled back into this list, so items of any other kind stay only
            // in the outer collection.
            m_List = list;
            // add wrappers to our collection whose actions are added to the acx
            foreach (
                var actionWrapper in
                    m_List.Where(item => item is MethodTransferActionWrapper).Cast<MethodTransferActionWrapper>())
            {
                Add(actionWrapper.WrappedAction);
            }
        }

        /// <summary>
        /// defines and action to transfer
        /// </summary>
        /// <param name="action"></param>
        public void AddAction(IMethodTransferAction action)
        {
            // Adding to both lists keeps them in step. Adding the same action twice puts it here
            // twice and gives the outer collection two separate wrapper objects.
            Add(action);
            // adds a wrappers to to the acx, when wrapped the action will be used when acx takes over
            var wrapper = new MethodTransferActionWrapper(action);
            m_List.Add(wrapper);
        }

        /// <summary>
        /// removes an action to transfer
        /// </summary>
        /// <param name="action"></param>
        public void RemoveAction(IMethodTransferAction action)
        {
            // An unknown action returns early, so the outer collection is left alone. With
            // duplicates, Remove takes the first local copy and FirstOrDefault the first matching
            // wrapper, so one copy goes from each side.
            if (!Contains(action))
                return;
            // removes the action from our collection
            Remove(action);
            // removes the wrapper from the acx
            var wrapper = m_List.OfType<MethodTransferActionWrapper>().FirstOrDefault(wrapper1 => action == wrapper1.WrappedAction);
            // If no wrapper is found, the local removal still stands and the two lists now differ
            // by one entry.
            if (wrapper != null)
            {
                m_List.Remove(wrapper);
            }
        }

        /// <summary>
        /// removes all actions to transfer
        /// </summary>
        public void RemoveAll()
        {
            // Both lists are cleared here, so neither keeps entries the other has dropped.
            Clear();
            m_List.Clear();
        }

        /// <summary>
        /// Step actions go only to the outer collection, so they never appear in this list and
        /// RemoveAction cannot reach them.
        /// </summary>
        public void AddPropertyStepAction(INumericProperty property, double? value, string description = null)
        {
            // A property that is not a Symbol makes 'as Symbol' null, and reading CoSymbol then
            // throws NullReferenceException. A CoSymbol of another type is passed on as null.
            var innerProp = ((property as Symbol).CoSymbol) as Torrerix.Common.Symbols.Interfaces.INumericProperty;
            m_List.AddPropertyStepAction(innerProp, value, description);
        }
        public void AddPropertyStepAction(string stageName, MethodTime time, INumericProperty property, double? value,
            string description = null)
        {
            var innerProp = ((property as Symbol).CoSymbol) as Torrerix.Common.Symbols.Interfaces.INumericProperty;

            // An initial time maps to MethodTime.Initial and ignores Minutes. Otherwise only
            // Minutes is carried over, so a time of 5 minutes becomes MethodTime.FromMinutes(5).
            var dt = time.IsInitial
                ? Torrerix.Common.DataTypes.MethodTime.Initial
                : Torrerix.Common.DataTypes.MethodTime.FromMinutes(time.Minutes);
            m_List.AddPropertyStepAction(stageName, dt, innerProp, value, description);
        }
        /// <summary>
        /// The string overloads use the same unwrapping, and the same time conversion, as the
        /// numeric ones.
        /// </summary>
        public void AddPropertyStepAction(IStringProperty property, string value, string description = null)
        {
            var innerProp = ((property as Symbol).CoSymbol) as Torrerix.Common.Symbols.Interfaces.IStringProperty;
            m_List.AddPropertyStepAction(innerProp, value, description);
        }
        public void AddPropertyStepAction(string stageName, MethodTime time, IStringProperty property, string value,
            string description = null)
        {
            var innerProp = ((property as Symbol).CoSymbol) as Torrerix.Common.Symbols.Interfaces.IStringProperty;

            var dt = time.IsInitial
                ? Torrerix.Common.DataTypes.MethodTime.Initial
                : Torrerix.Common.DataTypes.MethodTime.FromMinutes(time.Minutes);
            m_List.AddPropertyStepAction(stageName, dt, innerProp, value, description);
        }
    }

    /// <summary>
    /// wrapper of a method transfer action which is used in order to be able to add it to a method transfer action collection, which accepts only coActions
    /// </summary>
    internal class MethodTransferActionWrapper : Torrerix.InstrumentMethod.Interfaces.MethodTransfer.IMethodTransferAction
    {
        public MethodTransferActionWrapper(IMethodTransferAction wrappedAction)
        {
            WrappedAction = wrappedAction;
        }

        /// <summary>
        /// Set once in the constructor. The collection's constructor and RemoveAction find the
        /// caller's action through it.
        /// </summary>
        public IMethodTransferAction WrappedAction
        {
            get;
            private set;
        }

        #region IMethodTransferAction Members

        /// <summary>
        /// Read through on every call, so a change to the wrapped action's description shows
        /// without wrapping it again.
        /// </summary>
        public string Description
        {
            get { return WrappedAction.Description; }
        }

        #endregion
    }

    internal class MethodTransferHelpers
    {
        public static Torrerix.InstrumentMethod.Interfaces.MethodTransfer.TranslationCapability
            CmMethodTranslationCapabilityFromDDKMethodTranslationCapability(TranslationCapability result)
        {
            // Cases are matched member by member by name. Any other value, such as an integer cast
            // to the enum, becomes None.
            switch (result)
            {
                case TranslationCapability.None:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.TranslationCapability.None;
                case TranslationCapability.Download:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.TranslationCapability.Download;
                case TranslationCapability.Upload:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.TranslationCapability.Upload;
                default:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.TranslationCapability.None;
            }
        }

        public static Torrerix.InstrumentMethod.Interfaces.MethodTransfer.ModuleMatchLevel
            CmTranslationMatchLevelFromDDKTranslationMatchLevel(ModuleMatchLevel result)
        {
            // Unlisted values fall back to NoMatch, so an unknown level is never raised to a
            // better match.
            switch (result)
            {
                case ModuleMatchLevel.NoMatch:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.ModuleMatchLevel.NoMatch;
                case ModuleMatchLevel.LimitedMatch:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.ModuleMatchLevel.LimitedMatch;
                case ModuleMatchLevel.GoodMatch:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.ModuleMatchLevel.GoodMatch;
                case ModuleMatchLevel.PerfectMatch:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.ModuleMatchLevel.PerfectMatch;
                default:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.ModuleMatchLevel.NoMatch;
            }
        }

        public static Torrerix.InstrumentMethod.Interfaces.MethodTransfer.PlugInResolvingCapability
            CmPlugInResolvingCapabilityFromDDKPlugInResolvingCapability(PlugInResolvingCapability result)
        {
            // Unlisted values fall back to None.
            switch (result)
            {
                case PlugInResolvingCapability.Full:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.PlugInResolvingCapability.Full;
                case PlugInResolvingCapability.Limited:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.PlugInResolvingCapability.Limited;
                case PlugInResolvingCapability.None:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.PlugInResolvingCapability.None;
                default:
                    return Torrerix.InstrumentMethod.Interfaces.MethodTransfer.PlugInResolvingCapability.None;
            }
        }
    }
}
