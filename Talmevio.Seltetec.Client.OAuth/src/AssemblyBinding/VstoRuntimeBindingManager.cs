using IdentityModel;
using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Client.OAuth.AssemblyBinding
{
    public class VstoRuntimeBindingManager
    {
        /// <summary>
        /// Uses explicit constructs so that compiler optimizations do not skip calls
        /// </summary>
        public static void ConfigureAssemblyBindingRedirects()
        {
            // Handles only bindings the runtime could not resolve itself; add this before any
            // dependent type loads.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolve);
        }

        /// <summary>
        /// Maps a requested assembly name to a type from the copy already loaded, so a request for
        /// any version resolves to that copy.
        /// </summary>
        private static Dictionary<string, Type> manualBindingRedirects = new Dictionary<string, Type>()
        {
            // Manually resolve because Microsoft rely on mixed .NET runtimes with different assembly tables
            // See: https://docs.microsoft.com/en-us/visualstudio/vsto/assemblybinding-embedded-manifest

            // Associate some version 5 DLLs to new version 4

            //Before bind redirect: Could not load file or assembly 'System.Text.Json, Version=6.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51' or one of its dependencies. The system cannot find the file specified.
            ["System.Text.Json"] = typeof(System.Text.Json.JsonDocument),

            //Before bind redirect:  Could not load file or assembly 'System.Memory, Version=6.0.0.2, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51' or one of its dependencies. The system cannot find the file specified.
            ["System.Memory"] = typeof(System.Buffers.Text.Base64),

            ["System.Diagnostics.DiagnosticSource"] = typeof(System.Diagnostics.Activity),

            //Before bind redirect: Could not load file or assembly 'System.Runtime.CompilerServices.Unsafe, Version=6.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a' or one of its dependencies. The system cannot find the file specified.
            ["System.Runtime.CompilerServices.Unsafe"] = typeof(System.Runtime.CompilerServices.Unsafe),

            //Before bind redirect: Could not load file or assembly 'System.Buffers, Version=4.0.2.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51' or one of its dependencies. The system cannot find the file specified.
            ["System.Buffers"] = typeof(System.Buffers.MemoryPool<>),

            //Before bind redirect: Could not load file or assembly 'System.Threading.Tasks.Extensions, Version=4.2.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51' or one of its dependencies. The system cannot find the file specified.
            ["System.Threading.Tasks.Extensions"] = typeof(System.Threading.Tasks.ValueTask),

            //Before bind redirect: Could not load file or assembly 'System.Text.Encodings.Web, Version=6.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51' or one of its dependencies. The system cannot find the file specified.
            ["System.Text.Encodings.Web"] = typeof(System.Text.Encodings.Web.HtmlEncoder),

            //Before bind redirect: Could not load file or assembly 'System.ValueTuple, Version=4.0.3.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51' or one of its dependencies. The system cannot find the file specified.
            ["System.ValueTuple"] = typeof(System.ValueTuple),

            //Before bind redirect: Could not load file or assembly 'Microsoft.Bcl.AsyncInterfaces, Version=5.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51' or one of its dependencies. The system cannot find the file specified.
            ["Microsoft.Bcl.AsyncInterfaces"] = typeof(System.IAsyncDisposable),

            //Before bind redirect: Could not load file or assembly 'IdentityModel,  please check Error List, Code: CS0006.
            ["IdentityModel"] = typeof(IdentityModel.Identity),


        };


        // Explicitly loaded to avoid type if from DLL not being loaded or being used
        static System.Reflection.Assembly AssemblyResolve(Object sender, ResolveEventArgs args)
        {
            // Only the simple name is compared, so version, culture and key of the request are
            // ignored.
            var an = new System.Reflection.AssemblyName(args.Name);

            // Custom resolve System.Security.Cryptography
            if (an.Name.Equals("System.Security.Cryptography.ProtectedData"))
            {
                // Use the local DLL
                var pathHint = System.IO.Path.Combine(System.IO.Directory.GetParent(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).AbsolutePath).FullName, "System.Security.Cryptography.ProtectedData.dll");
                // CodeBase is a URI, so escaped characters such as %20 are decoded to get a real
                // file path.
                pathHint = Uri.UnescapeDataString(pathHint);
                if (System.IO.File.Exists(pathHint))
                {
                    // Prefers the copy beside this add-in's assembly over one found by the host's
                    // probing.
                    return System.Reflection.Assembly.LoadFrom(pathHint);
                }

                // Not found beside the add-in; let the runtime report the failure
                return null;
            }

            // Manual redirect?
            else if (manualBindingRedirects.TryGetValue(an.Name, out Type newType))
            {
                // Returns whatever version this add-in was built against, regardless of the
                // version requested.
                return newType.Assembly;
            }

            // Continue using the expected version
            return null;
        }



    }
}
