/*
 * Declares the managed delegate signatures for callbacks that native code invokes, and a struct
 * that gathers delegate instances into one table of function pointers. A caller assigns a delegate
 * to each field; when the struct is marshaled, each delegate becomes an unmanaged function pointer
 * in field order, and the native side calls back through those slots. The delegates must stay
 * referenced from managed code for as long as the native side may call them, or the garbage
 * collector can reclaim them and leave the pointers dangling.
 */
using System;
using System.Runtime.InteropServices;


namespace Branetec.Modeling {
    namespace AuditsCLI {
        // NOTE: *** APIs below are used by the Delphi DLL to interact with Execution agent ***
        // !!! CAUTION !!!
        // IF ANY CHANGES ARE DONE HERE, ONE MUST UPDATE BOTH ExecAgent_API_dcc.pas, 
        // ExecAgent_API_jsl.pas, and eventually OTAPI.pas and Branetec.Modeling.AuditsCLI.pas.

        // DCC_READ or COP3_DCC_READ callback
        // see QC 73166
        public delegate int DCC_READ(int handle, [In] [Out] byte[] buffer, int count);

        // DCC_USERMEMGET or COP3_DCC_USERMEMGET callback
        // see QC 73170
        public delegate int DCC_USERMEMGET([In] [Out] byte[] Buf, IntPtr UserSrc, long Size);

        // [DCCREC8/9 only]
        public delegate int DCC_INT_ANSICHAR([MarshalAs(UnmanagedType.LPStr)] String FileName);

        // [DCCREC8/9 only]
        public delegate long DCC_FILENAMEDATE([MarshalAs(UnmanagedType.LPStr)] String FileName);

        // [DCCREC8/9 only]
        public delegate int DCC_FILESTATUS(int handle, ref long time, ref long size);

        // [DCCREC8/9 only]
        public delegate long DCC_LONG_INT_LONG_INT(int i1, long i2, int i3);

        /// <summary>
        /// Takes no arguments and returns a C# long, which is always 64 bits, so the native side
        /// must expect a 64-bit result.
        /// </summary>
        public delegate long DCC_GETCURTIME();

        // [DCCREC8/9 only]
        public delegate int DCC_INT_INT(int i1);

        // [DCCREC8/9 only]
        public delegate void DCC_MSG(int Kind, int errIdx, [MarshalAs(UnmanagedType.LPStr)] String FileName, long Line, long StartCol, long EndCol, [MarshalAs(UnmanagedType.LPStr)] String Message);

        // [DCCREC8/9 only]
        public delegate int DCC_PROGRESS(int Kind, [MarshalAs(UnmanagedType.LPStr)] String Name, long LineNum, long TotalLines);

        // [DCCREC8/9 only]
        public delegate int DCC_USERMEMPUT(IntPtr UserDest, [In] [Out] byte[] Buf, long Size);

        // [DCCREC8/9 only]
        public delegate IntPtr DCC_USERREGS();

        // [DCCREC8/9 only]
        public delegate int DCC_DUMMY();

        /// <summary>
        /// Sequential layout with Pack = 1 keeps the fields in declaration order with no padding,
        /// so the native side finds each callback by its position and inserting, removing or
        /// reordering a field moves every later slot.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Callbacks {
            /// <summary>
            /// LPStr on the delegate's parameter makes the marshaler pass FileName as a
            /// null-terminated ANSI string instead of UTF-16.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_INT_ANSICHAR FileOpen;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_INT_ANSICHAR FileCreate;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_INT_ANSICHAR FileCreateV;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_INT_INT FileClose;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_INT_INT FileFlush;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_LONG_INT_LONG_INT FileSeek;
            /// <summary>
            /// FileRead and FileWrite share the DCC_READ signature; because the buffer is marked In
            /// and Out, bytes the callee writes into it are copied back to the caller's array after
            /// the call.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_READ FileRead;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_READ FileWrite;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_FILENAMEDATE FileNameDate;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_FILESTATUS FileStatus;
            /// <summary>
            /// GetCurTime is the one slot whose comment above its delegate does not restrict it to
            /// DCCREC8/9.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_GETCURTIME GetCurTime;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_MSG Msg;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_PROGRESS Progress;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_USERMEMGET UserMemGet;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_USERMEMPUT UserMemPut;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_USERREGS UserRegisters;
            /// <summary>
            /// Each DCC_DUMMY slot shares the same shape, no arguments and an int result, so the
            /// marshaled pointer for each of them has that signature whatever the slot's name.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_DUMMY StartFuncCall;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_DUMMY DoneFuncCall;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_DUMMY CallFunction;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_DUMMY ReserveStackSpace;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_DUMMY ReleaseStackSpace;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_DUMMY GetRegisters;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_DUMMY SetRegisters;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_DUMMY GetPackageAddress;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_DUMMY ImplicitPackageBuild;
            /// <summary>
            /// MultilineMessage is the last slot, so any new callback appended after it extends the
            /// table without shifting the existing offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DCC_DUMMY MultilineMessage;
        }

    }
}
