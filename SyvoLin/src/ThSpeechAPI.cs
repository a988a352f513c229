/*
 * Declares the .NET interop layer for a COM speech engine and contains no managed logic. The
 * class's methods are extern with InternalCall, so the runtime marshals BSTR strings, 4-byte ints
 * and VARIANT results and routes each call to the native object. Notifications travel the other
 * way. The engine calls the dispatch interface _BelnoNoEvents, and the event provider named on
 * _BelnoNoEvents_Event exposes those calls as the managed events. The engine's calls are delivered
 * to handlers of the delegate types declared at the end.
 */
namespace SyvoLin {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The runtime creates the COM object from the CLSID in the Guid attribute, and FCanCreate
    /// marks the class as creatable. ClassInterfaceType.None means no class interface is generated,
    /// so COM sees only the interfaces listed. ComSourceInterfaces holds a null-separated list of
    /// event source interfaces ended by a double null. The runtime reads this string to find where
    /// events come from.
    /// </summary>
    [ComImport()]
    [Guid("D3527DAB-F4A5-473A-B7CC-CA2DB849259B")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("SyvoLin._BelnoNoEvents\0\0")]
    public class THSynthesizerClass : SyvoLin.BelnoNo, SyvoLin.THSynthesizer, SyvoLin._BelnoNoEvents_Event {
        
        /// <summary>
        /// Both strings go out as BSTRs. The bool result has no MarshalAs, so it uses the COM
        /// interop default, VARIANT_BOOL. The DispId values are the dispatch identifiers the engine
        /// is called by, so they must stay aligned with the engine's own numbering.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern bool Init([In()] [MarshalAs(UnmanagedType.BStr)] string sFlags, [In()] [MarshalAs(UnmanagedType.BStr)] string sKey);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern bool SelectVoice([In()] [MarshalAs(UnmanagedType.BStr)] string sId);
        
        /// <summary>
        /// UnmanagedType.Struct on an object return marshals a VARIANT. The caller gets whatever
        /// boxed type the engine placed in it, so test or convert the result rather than assuming a
        /// type. Every object-returning method in this class is declared the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object SpeakToFile([In()] [MarshalAs(UnmanagedType.BStr)] string sFlags, [In()] [MarshalAs(UnmanagedType.BStr)] string sText, [In()] [MarshalAs(UnmanagedType.BStr)] string sFileName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern bool DeleteFile([In()] [MarshalAs(UnmanagedType.BStr)] string sFileName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object ReadFile([In()] [MarshalAs(UnmanagedType.BStr)] string sFileName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetVoiceCount();
        
        /// <summary>
        /// The index is passed as a 4-byte integer, and no range check happens on the managed side.
        /// Whether an index is valid is decided entirely by the engine.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetVoiceName([In()] [MarshalAs(UnmanagedType.I4)] int nIndex);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetVoiceParam([In()] [MarshalAs(UnmanagedType.BStr)] string pSelector);
        
        /// <summary>
        /// Unlike the VARIANT getters, this returns a BSTR that arrives directly as a string, so no
        /// cast is needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetError();
        
        /// <summary>
        /// The last argument is a 4-byte int named dwSpeakData. Four of the six events (text
        /// started, text done, bookmark and viseme) carry an int of the same name as their first
        /// parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        public virtual extern bool Speak([In()] [MarshalAs(UnmanagedType.BStr)] string sFlags, [In()] [MarshalAs(UnmanagedType.BStr)] string sText, [In()] [MarshalAs(UnmanagedType.I4)] int dwSpeakData);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        public virtual extern bool Stop();
        
        /// <summary>
        /// The bExecute flag has no MarshalAs, so it crosses as a VARIANT_BOOL. Pause and Resume
        /// share this shape, and what the flag changes is up to the engine.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        public virtual extern bool Pause([In()] bool bExecute);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        public virtual extern bool Resume([In()] bool bExecute);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetStatus();
        
        /// <summary>
        /// Releases engine resources; no other call is valid afterwards until Init is called again.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        public virtual extern void Free();
        
        /// <summary>
        /// The rate, pitch and volume getters return VARIANTs while their setters take a plain int.
        /// A value read back therefore has to be converted to int before it can be passed to the
        /// matching setter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetRate();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        public virtual extern bool SetRate([In()] [MarshalAs(UnmanagedType.I4)] int nRate);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetPitch();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        public virtual extern bool SetPitch([In()] [MarshalAs(UnmanagedType.I4)] int nPitch);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetVolume();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        public virtual extern bool SetVolume([In()] [MarshalAs(UnmanagedType.I4)] int nVolumePercent);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        public virtual extern bool AdjustDialog([In()] [MarshalAs(UnmanagedType.I4)] int hWndParent);
        
        /// <summary>
        /// The flags string comes first, as in SpeakToFile and Speak, followed by the input and
        /// output file names. The result is again a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object WavToMp3([In()] [MarshalAs(UnmanagedType.BStr)] string sFlags, [In()] [MarshalAs(UnmanagedType.BStr)] string sFileNameIn, [In()] [MarshalAs(UnmanagedType.BStr)] string sFileNameOut);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        public virtual extern bool SetTempPath([In()] [MarshalAs(UnmanagedType.BStr)] string sPath);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetDefaultVoice();
        
        /// <summary>
        /// These extern events have no managed backing field. Adding or removing a handler is
        /// routed through the event provider named on _BelnoNoEvents_Event, which subscribes to the
        /// COM object on the caller's behalf.
        /// </summary>
        public virtual extern event _BelnoNoEvents_OnAudioStartEventHandler OnAudioStart;
        
        public virtual extern event _BelnoNoEvents_OnAudioStopEventHandler OnAudioStop;
        
        public virtual extern event _BelnoNoEvents_OnTextDataStartedEventHandler OnTextDataStarted;
        
        public virtual extern event _BelnoNoEvents_OnTextDataDoneEventHandler OnTextDataDone;
        
        public virtual extern event _BelnoNoEvents_OnBookmarkEventHandler OnBookmark;
        
        public virtual extern event _BelnoNoEvents_OnVisemeEventHandler OnViseme;
    }
    
    /// <summary>
    /// Coclass interface: "new THSynthesizer()" creates a THSynthesizerClass and hands back its
    /// methods and events together.
    /// </summary>
    [ComImport()]
    [Guid("0C8D1B61-F189-44B0-A4BE-CE5EB5AE95B1")]
    [CoClass(typeof(THSynthesizerClass))]
    public interface THSynthesizer : SyvoLin.BelnoNo, SyvoLin._BelnoNoEvents_Event {
    }
    
    /// <summary>
    /// Managed events of the engine; the provider connects them to the COM object's connection point.
    /// </summary>
    [ComEventInterface(typeof(_BelnoNoEvents), typeof(_BelnoNoEvents_EventProvider))]
    public interface _BelnoNoEvents_Event {
        
        event _BelnoNoEvents_OnAudioStartEventHandler OnAudioStart;
        
        event _BelnoNoEvents_OnAudioStopEventHandler OnAudioStop;
        
        event _BelnoNoEvents_OnTextDataStartedEventHandler OnTextDataStarted;
        
        event _BelnoNoEvents_OnTextDataDoneEventHandler OnTextDataDone;
        
        event _BelnoNoEvents_OnBookmarkEventHandler OnBookmark;
        
        event _BelnoNoEvents_OnVisemeEventHandler OnViseme;
    }
    
    /// <summary>
    /// The engine calls this outgoing interface on its subscribers. InterfaceIsIDispatch means the
    /// calls arrive through IDispatch by DispId, so ids 1 to 6 decide which event is raised.
    /// Renumbering them would route notifications to the wrong handlers.
    /// </summary>
    [ComImport()]
    [Guid("E6F8D856-A16B-4366-89D4-22117E9BA8F7")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable|TypeLibTypeFlags.FNonExtensible)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _BelnoNoEvents {
        
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig|MethodImplOptions.InternalCall)]
        void OnAudioStart();
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig|MethodImplOptions.InternalCall)]
        void OnAudioStop();
        
        /// <summary>
        /// PreserveSig keeps each sink method's signature exactly as declared, with no
        /// HRESULT-to-exception translation.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig|MethodImplOptions.InternalCall)]
        void OnTextDataStarted([In()] [MarshalAs(UnmanagedType.I4)] int dwSpeakData);
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig|MethodImplOptions.InternalCall)]
        void OnTextDataDone([In()] [MarshalAs(UnmanagedType.I4)] int dwSpeakData);
        
        /// <summary>
        /// This is the only event with two ints: the speak value first, then the bookmark value.
        /// Its delegate keeps that order.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.PreserveSig|MethodImplOptions.InternalCall)]
        void OnBookmark([In()] [MarshalAs(UnmanagedType.I4)] int dwSpeakData, [In()] [MarshalAs(UnmanagedType.I4)] int dwBookmark);
        
        /// <summary>
        /// Six ints arrive in this fixed order. The OnViseme delegate at the end of the file
        /// declares the same six parameters in the same order.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.PreserveSig|MethodImplOptions.InternalCall)]
        void OnViseme([In()] [MarshalAs(UnmanagedType.I4)] int dwSpeakData, [In()] [MarshalAs(UnmanagedType.I4)] int nTxtIndex, [In()] [MarshalAs(UnmanagedType.I4)] int nCurrViseme, [In()] [MarshalAs(UnmanagedType.I4)] int nCurrVisemeMs, [In()] [MarshalAs(UnmanagedType.I4)] int nNextViseme, [In()] [MarshalAs(UnmanagedType.I4)] int nStressEmphasize);
    }
    
    /// <summary>
    /// ComVisible(false) keeps these delegates out of anything exported to COM, so they serve only
    /// managed subscribers. Each delegate's parameter list matches its sink method above one for
    /// one, and a handler must match the delegate exactly.
    /// </summary>
    [ComVisible(false)]
    public delegate void _BelnoNoEvents_OnAudioStartEventHandler();
    
    [ComVisible(false)]
    public delegate void _BelnoNoEvents_OnAudioStopEventHandler();
    
    [ComVisible(false)]
    public delegate void _BelnoNoEvents_OnTextDataStartedEventHandler(int dwSpeakData);
    
    [ComVisible(false)]
    public delegate void _BelnoNoEvents_OnTextDataDoneEventHandler(int dwSpeakData);
    
    [ComVisible(false)]
    public delegate void _BelnoNoEvents_OnBookmarkEventHandler(int dwSpeakData, int dwBookmark);
    
    [ComVisible(false)]
    public delegate void _BelnoNoEvents_OnVisemeEventHandler(int dwSpeakData, int nTxtIndex, int nCurrViseme, int nCurrVisemeMs, int nNextViseme, int nStressEmphasize);
}
