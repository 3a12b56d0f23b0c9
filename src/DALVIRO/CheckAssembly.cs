/*
 * Loads an external connection library on the class's first use and creates one instance of its
 * Connection type, which every later call reuses. GetMethodResult then calls a public method of
 * that instance by name through reflection and returns its result. It returns null when the
 * library, type or method is not found. Failures in both steps are written to the console and
 * flagged through GlobalVariable.SetCheckMessage instead of being thrown.
 */
using System;
using System.IO;
using System.Reflection;

namespace DALVIRO
{
    public static class CheckAssembly
    {
        

        #region static Properties

        
        /// <summary>
        /// These stay null if loading fails in the static constructor, and GetMethodResult checks
        /// the type field before doing anything.
        /// </summary>
        private static Assembly SSLAssembly;
        private static Type SSLAssemblyType;
        private static object classInstance;        
        
        /// <summary>
        /// Check if the required .dll is provided or not in correct path of program.
        /// </summary>
        static CheckAssembly()
        {
            try
            {
                if (GlobalVariable.CheckDLLPath)
                {
                    // The folder and file name are joined by plain concatenation, so DLLPath must
                    // end with its own separator.
                    SSLAssembly = Assembly.LoadFile(GlobalVariable.DLLPath + "HPSSLConnection.dll");
                }
                else
                {
                    SSLAssembly = Assembly.LoadFrom(Path.GetFullPath("HPSSLConnection.dll"));
                }

                SSLAssemblyType = SSLAssembly.GetType("HPSSLConnection.Connection");
                // Passing null as the argument array selects the parameterless constructor.
                classInstance = Activator.CreateInstance(SSLAssemblyType, null);
            }
            catch(Exception )
            {
                Console.WriteLine("\nERROR:  Unable to locate 'HPSSLConnection.dll'. Please place a copy of the .dll in the current working directory.  The .dll may be found in the directory the utility was extracted to."); 
                GlobalVariable.SetCheckMessage(true);
            }
          
      
        }

        #endregion

        #region Public static Methods

        /// <summary>
        /// Get the output of the any mehod throwing parameters or not.
        /// </summary>
        /// <param name="methodName">Name of the method</param>
        /// <param name="parameter">parameter of the method</param>
        /// <returns>Returns the return value of the method</returns>
        public static object GetMethodResult(string methodName, object[] parameter)
        {
            object Result = null;

            if (SSLAssemblyType != null)
            {
                try
                {
                    // An overloaded name makes GetMethod throw, and the catch below reports it.
                    MethodInfo getMethod = SSLAssemblyType.GetMethod(methodName);

                    if (getMethod != null)
                    {
                        ParameterInfo[] par = getMethod.GetParameters(); //gets all parameters of methods.
                        // A method with no parameters is invoked with null, ignoring the caller's
                        // array. Otherwise the array must match the parameters in count and type,
                        // or Invoke throws.
                        if (par.Length == 0)
                        {
                            Result = getMethod.Invoke(classInstance, null);
                        }
                        else
                        {
                            Result = getMethod.Invoke(classInstance, parameter);
                        }
                    }
                  
                }
                catch (Exception e)
                {
                    Console.WriteLine("ERROR:"+e.Message);
                    GlobalVariable.SetCheckMessage(true);
                    
                }
              }
            
            // Null here can mean a failure, a void method or a null return value.
            return Result;
        }
      
        #endregion

       
    }
}
