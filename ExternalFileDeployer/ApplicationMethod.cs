using System.Collections.Generic;

namespace ExternalFileDeployer
{
    /// <summary>
    /// This is a container class to define an application method
    /// That will be cached as part of the fileset.
    /// </summary>
    public class ApplicationMethod
    {
        /// <summary>
        /// The name of the method to be cached
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// This includes the applicationName, methodName and the type of file
        /// which are all colon (:) separated.
        /// </summary>
        private List<string> _fileStrings = new List<string>();

        /// <summary>
        /// Constructor takes the full name of the cached method
        /// This should be the application name and the method name, dot (.) separated.
        /// </summary>
        public ApplicationMethod(string methodName)
        {
            // The name is stored as given and is not split on the dot here.
            this.MethodName = methodName;
        }

        /// <summary>
        /// This should be a colon (:) separated string that includes the applicationname:methodname:typeofmethod
        /// </summary>
        public void AddFile(string filestring)
        {
            // No format or duplicate check is made; strings are kept in the order added.
            _fileStrings.Add(filestring);
        }

        /// <summary>
        /// List of fileStrings that is a colon separated string that includes the applicationname:methodname:typeofmethod
        /// </summary>
        public List<string> FileStrings
        {
            // Returns the live list, so anything a caller adds through it also becomes part of
            // this method's file set.
            get { return _fileStrings; }
        }
    }
}
