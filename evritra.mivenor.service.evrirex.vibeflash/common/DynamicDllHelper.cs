/*
 * Loads a native library, looks up one of its exports, and calls it, either through a marshalled
 * delegate or through a small method emitted at run time that issues a stdcall calli. The two
 * handle fields are instance state that every method reads or writes. LoadDll sets hModule.
 * LoadFunc, LoadFuncEx, LoadDelegate<T>(string) and Invoke(IntPtr, ...) set funProc. Invoke and
 * LoadDelegate<T>() then use funProc. Dispose frees the library and clears both handles. A usable
 * order is LoadDll, then resolving a function, then Invoke or LoadDelegate.
 */
namespace evritra.mivenor.service.evrirex.vibeflash.common
{
    using evritra.mivenor.service.common.log;
    using System;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Runtime.InteropServices;

    public class DynamicDllHelper
    {
        /// <summary>
        /// Address of the export that the next Invoke or LoadDelegate&lt;T&gt;() call uses. It
        /// stays set after a call, until another lookup or Dispose replaces it.
        /// </summary>
        public IntPtr funProc = IntPtr.Zero;
        /// <summary>
        /// Handle of the library this object frees in Dispose. A handle adopted through
        /// LoadDll(IntPtr) is freed there as well.
        /// </summary>
        public IntPtr hModule = IntPtr.Zero;

        /// <summary>
        /// The module handle and count checks only log; execution continues, so mismatched arrays
        /// still reach the emitted call. A zero function pointer returns null.
        /// </summary>
        public object Invoke(object[] ObjArray_Parameter, Type[] TypeArray_ParameterType, ArgPossType[] ArgPossType_Parameter, Type Type_Return)
        {
            if (this.hModule == IntPtr.Zero)
            {
                LogHelper.LogInstance.Error("OneKeyFlash.DynamicDllHelper.Invoke: The Dll Handle Is Null");
            }
            if (this.funProc == IntPtr.Zero)
            {
                LogHelper.LogInstance.Error("OneKeyFlash.DynamicDllHelper.Invoke: The Function Handle Is Null");
                return null;
            }
            if (ObjArray_Parameter.Length != ArgPossType_Parameter.Length)
            {
                LogHelper.LogInstance.Error("OneKeyFlash.DynamicDllHelper.Invoke: The number of arguments and the number of poss type does not match");
            }
            // Each call builds a new run-only dynamic assembly holding a static global method
            // "Init", whose signature is Type_Return over TypeArray_ParameterType. Nothing is
            // cached, so the IL is emitted and baked again on every call.
            AssemblyName name = new AssemblyName();
            name.Name = "InvokeFun";
            ModuleBuilder moduleBuilder = AssemblyBuilder.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run).DefineDynamicModule("InvokeDll");
            ILGenerator iLGenerator = moduleBuilder.DefineGlobalMethod("Init", MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Static, Type_Return, TypeArray_ParameterType).GetILGenerator();
            // The loop runs over ObjArray_Parameter, so ArgPossType_Parameter needs at least that
            // many entries or indexing throws. An entry that is neither ByValue nor ByRef, such as
            // default(ArgPossType), which is 0, ends the call with null.
            for (int i = 0; i < ObjArray_Parameter.Length; i++)
            {
                switch (ArgPossType_Parameter[i])
                {
                    case ArgPossType.ByValue:
                        iLGenerator.Emit(OpCodes.Ldarg, i);
                        break;

                    case ArgPossType.ByRef:
                        // Pushes the address of argument i rather than its value, so the native
                        // function receives a pointer into Init's own argument slot.
                        iLGenerator.Emit(OpCodes.Ldarga, i);
                        break;

                    default:
                        LogHelper.LogInstance.Error(string.Format("The Args '{0}' Has Error PossType", (i + 1).ToString()));
                        return null;
                }
            }
            // The function address is written into the IL as a constant sized for the process.
            // With 4-byte pointers it is emitted as Ldc_I4 from ToInt32, with 8-byte pointers as
            // Ldc_I8 from ToInt64. Any other size returns null.
            if (IntPtr.Size == 4)
            {
                iLGenerator.Emit(OpCodes.Ldc_I4, this.funProc.ToInt32());
            }
            else
            {
                if (IntPtr.Size != 8)
                {
                    LogHelper.LogInstance.Error("OneKeyFlash.DynamicDllHelper.Invoke: PlatformNotSupportedException");
                    return null;
                }
                iLGenerator.Emit(OpCodes.Ldc_I8, this.funProc.ToInt64());
            }
            // The calli signature repeats Init's return and parameter types, so the arguments
            // pushed above are handed straight to the native function.
            iLGenerator.EmitCalli(OpCodes.Calli, CallingConvention.StdCall, Type_Return, TypeArray_ParameterType);
            iLGenerator.Emit(OpCodes.Ret);
            // The global method can be found by GetMethod only after CreateGlobalFunctions has
            // run.
            moduleBuilder.CreateGlobalFunctions();
            // The objects in ObjArray_Parameter become Init's arguments. The native return value
            // comes back boxed, or as null for a void return type.
            return moduleBuilder.GetMethod("Init").Invoke(null, ObjArray_Parameter);
        }

        /// <summary>
        /// Unlike the other overload, a zero library handle stops the call with null here. FunProc
        /// is stored in funProc before the call and remains there afterwards.
        /// </summary>
        public object Invoke(IntPtr FunProc, object[] ObjArray_Parameter, Type[] TypeArray_ParameterType, ArgPossType[] ArgPossType_Parameter, Type Type_Return)
        {
            if (IntPtr.Zero == this.hModule)
            {
                LogHelper.LogInstance.Error("The Dll Handle Is Null");
                return null;
            }
            if (IntPtr.Zero == FunProc)
            {
                LogHelper.LogInstance.Error("The Function Handle Is Null");
                return null;
            }
            this.funProc = FunProc;
            return this.Invoke(ObjArray_Parameter, TypeArray_ParameterType, ArgPossType_Parameter, Type_Return);
        }

        /// <summary>
        /// Both steps are guarded or idempotent, so calling Dispose twice does nothing further.
        /// funProc is cleared even when no library was loaded.
        /// </summary>
        public void Dispose()
        {
            if (IntPtr.Zero != this.hModule)
            {
                FreeLibrary(this.hModule);
                this.hModule = IntPtr.Zero;
            }
            this.funProc = IntPtr.Zero;
        }

        [DllImport("kernel32.dll", EntryPoint="FreeLibrary", SetLastError=true)]
        public static extern bool FreeLibrary(IntPtr hModule);
        [DllImport("kernel32.dll", EntryPoint="GetProcAddress")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);
        [DllImport("kernel32.dll", EntryPoint="LoadLibrary")]
        public static extern IntPtr LoadLibrary(string dllName);
        [DllImport("kernel32.dll", EntryPoint="LoadLibraryA")]
        public static extern IntPtr LoadLibraryA(string dllName);

        /// <summary>
        /// Any earlier handle in hModule is overwritten, not freed. On failure the zero handle is
        /// logged, stored and returned.
        /// </summary>
        public IntPtr LoadDll(string dllName)
        {
            this.hModule = LoadLibrary(dllName);
            if (IntPtr.Zero == this.hModule)
            {
                LogHelper.LogInstance.Error(string.Format("OneKeyFlash.DynamicDllHelper.LoadDll(string dllName): Don't Found The '{0}' Or Cann't Load The Dll", dllName));
            }
            return this.hModule;
        }

        /// <summary>
        /// Adopts a handle obtained elsewhere; Dispose will free it. A zero handle is logged but
        /// still stored.
        /// </summary>
        public void LoadDll(IntPtr hmodule)
        {
            if (IntPtr.Zero == hmodule)
            {
                LogHelper.LogInstance.Error("OneKeyFlash.DynamicDllHelper.LoadDll(IntPtr hmodule): Given The Dll Handle Is Null");
            }
            this.hModule = hmodule;
        }

        /// <summary>
        /// The zero-handle check only logs; the lookup still runs. A missing export stores zero in
        /// funProc, so a following Invoke returns null.
        /// </summary>
        public IntPtr LoadFunc(string funcName)
        {
            if (IntPtr.Zero == this.hModule)
            {
                LogHelper.LogInstance.Error("OneKeyFlash.DynamicDllHelper.LoadFunc(string funcName): The Dll Handle Is Null");
            }
            this.funProc = GetProcAddress(this.hModule, funcName);
            return this.funProc;
        }

        /// <summary>
        /// Same lookup as LoadFunc, but the caller must read funProc for the result.
        /// </summary>
        public void LoadFuncEx(string funcName)
        {
            if (IntPtr.Zero == this.hModule)
            {
                LogHelper.LogInstance.Error("OneKeyFlash.DynamicDllHelper.LoadFuncEx(string funcName): The Dll Handle Is Null");
            }
            this.funProc = GetProcAddress(this.hModule, funcName);
        }

        /// <summary>
        /// Uses whatever funProc holds. A zero address is logged and then passed on, and
        /// GetDelegateForFunctionPointer throws ArgumentNullException for it. T must be a delegate
        /// type, and callers cast the returned Delegate to it.
        /// </summary>
        public Delegate LoadDelegate<T>()
        {
            if (IntPtr.Zero == this.funProc)
            {
                LogHelper.LogInstance.Error("OneKeyFlash.DynamicDllHelper.LoadDelegate<T>(): The Function Handle Is Null");
            }
            return Marshal.GetDelegateForFunctionPointer(this.funProc, typeof(T));
        }

        /// <summary>
        /// Returns null only when no library is loaded. Otherwise the export's address replaces
        /// funProc before the delegate is built.
        /// </summary>
        public Delegate LoadDelegate<T>(string funcName)
        {
            if (IntPtr.Zero == this.hModule)
            {
                LogHelper.LogInstance.Error("OneKeyFlash.DynamicDllHelper.LoadDelegate<T>(string funcName): The Dll Handle Is Null");
                return null;
            }
            this.funProc = GetProcAddress(this.hModule, funcName);
            return Marshal.GetDelegateForFunctionPointer(this.funProc, typeof(T));
        }
    }
}
