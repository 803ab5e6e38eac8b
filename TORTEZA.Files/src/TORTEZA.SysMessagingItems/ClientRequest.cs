/*
 * Holds a fixed set of command keywords, each starting with a colon, and has no state of its own,
 * so the values are read straight from the type.
 */
namespace TORTEZA.SysMessagingItems
{
    #region ClientRequest Class
    ///-----------------------------------------------------------------------
    ///
    /// <summary>
    ///   This class represents Client's Requests to 
    ///   DataInterface proccessor
    /// </summary>
    ///
    ///-----------------------------------------------------------------------
    public class ClientRequest
    {
        #region Public Attributes
        /// <summary>
        /// Since these are const fields, callers compiled against them keep their own copy of each
        /// value, so changing a string here needs those callers rebuilt.
        /// </summary>
        public const string INDEX = ":INDEX";
        public const string RESET = ":ResetVariables";
        public const string LOAD_DLL = ":LoadDll";
        public const string SEARCH = ":Search";
        public const string CREATE = ":CreateInstance";
        public const string IS_INSTANTIATED = ":IsSearchObjectInstantiated";
        public const string GETLIST_OF_FIELDS = ":GetListOfFieldsForIndexing";
        public const string GETLIST_FROM_XML = ":GetDllNameAndCategoryFromXmlFile";
        public const string PARAMS = ":PARAMS";


        #endregion

        #region Constructors

        /// <summary>
        /// Sets nothing, because the class has no instance fields; the constants are reached
        /// through the type name, not through an instance.
        /// </summary>
        public ClientRequest() { }

        #endregion
    }
    #endregion
}
