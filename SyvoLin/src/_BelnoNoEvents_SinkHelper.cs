/*
 * Connects managed code to a COM component through three pieces: a sink object that receives the
 * component's six callbacks, an event provider that exposes those callbacks as .NET events and
 * tears down its registrations, and a dual interface declaring 25 dispatch-numbered methods.
 * Callbacks enter through the sink helper's methods, and each one invokes the matching delegate
 * field if that field is set. Each sink helper also holds the cookie from its connection point
 * registration, and the provider's Finalize uses those cookies to unadvise every sink before it
 * releases the connection point. Strings cross as BSTRs, and many results come back as VARIANTs
 * boxed in object.
 */
namespace SyvoLin
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ClassInterfaceType.None stops a class interface from being generated, so COM sees this sink
    /// only through the _BelnoNoEvents interface it implements.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    internal sealed class _BelnoNoEvents_SinkHelper : _BelnoNoEvents
    {
        
        /// <summary>
        /// Each delegate field is public and starts out null. A null field turns the matching
        /// callback into a no-op, so the component can raise any event whether or not a handler is
        /// attached.
        /// </summary>
        public _BelnoNoEvents_OnVisemeEventHandler m_OnVisemeDelegate;
        
        public _BelnoNoEvents_OnBookmarkEventHandler m_OnBookmarkDelegate;
        
        public _BelnoNoEvents_OnTextDataDoneEventHandler m_OnTextDataDoneDelegate;
        
        public _BelnoNoEvents_OnTextDataStartedEventHandler m_OnTextDataStartedDelegate;
        
        public _BelnoNoEvents_OnAudioStopEventHandler m_OnAudioStopDelegate;
        
        public _BelnoNoEvents_OnAudioStartEventHandler m_OnAudioStartDelegate;
        
        /// <summary>
        /// Identifies this sink's registration on the connection point, and Finalize passes it back
        /// to Unadvise. It stays 0 until something assigns it.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// A new sink starts with no handlers, so any callback that arrives before a delegate is
        /// assigned is dropped.
        /// </summary>
        internal _BelnoNoEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnVisemeDelegate = null;
            this.m_OnBookmarkDelegate = null;
            this.m_OnTextDataDoneDelegate = null;
            this.m_OnTextDataStartedDelegate = null;
            this.m_OnAudioStopDelegate = null;
            this.m_OnAudioStartDelegate = null;
        }
        
        /// <summary>
        /// Passes all six integers to the handler unchanged and in the same order.
        /// </summary>
        public void OnViseme(int dwSpeakData, int nTxtIndex, int nCurrViseme, int nCurrVisemeMs, int nNextViseme, int nStressEmphasize)
        {
            if ((this.m_OnVisemeDelegate != null))
            {
                this.m_OnVisemeDelegate(dwSpeakData, nTxtIndex, nCurrViseme, nCurrVisemeMs, nNextViseme, nStressEmphasize);
            }
        }
        
        /// <summary>
        /// The same null-guarded forwarding as OnViseme, with the two callback arguments passed
        /// through as they are.
        /// </summary>
        public void OnBookmark(int dwSpeakData, int dwBookmark)
        {
            if ((this.m_OnBookmarkDelegate != null))
            {
                this.m_OnBookmarkDelegate(dwSpeakData, dwBookmark);
            }
        }
        
        public void OnTextDataDone(int dwSpeakData)
        {
            if ((this.m_OnTextDataDoneDelegate != null))
            {
                this.m_OnTextDataDoneDelegate(dwSpeakData);
            }
        }
        
        public void OnTextDataStarted(int dwSpeakData)
        {
            if ((this.m_OnTextDataStartedDelegate != null))
            {
                this.m_OnTextDataStartedDelegate(dwSpeakData);
            }
        }
        
        /// <summary>
        /// The audio callbacks carry no arguments, so a handler learns only that the event
        /// happened.
        /// </summary>
        public void OnAudioStop()
        {
            if ((this.m_OnAudioStopDelegate != null))
            {
                this.m_OnAudioStopDelegate();
            }
        }
        
        public void OnAudioStart()
        {
            if ((this.m_OnAudioStartDelegate != null))
            {
                this.m_OnAudioStartDelegate();
            }
        }
    }
    
    
    internal sealed partial class _BelnoNoEvents_EventProvider
    {
        
        /// <summary>
        /// These explicit implementations route each event's add and remove to the provider's add_
        /// and remove_ methods. Because they are explicit, the events can be reached only through a
        /// _BelnoNoEvents_Event reference.
        /// </summary>
        event _BelnoNoEvents_OnAudioStartEventHandler _BelnoNoEvents_Event.OnAudioStart
        {
            add { this.add_OnAudioStart(value); }
            remove { this.remove_OnAudioStart(value); }
        }
        
        event _BelnoNoEvents_OnAudioStopEventHandler _BelnoNoEvents_Event.OnAudioStop
        {
            add { this.add_OnAudioStop(value); }
            remove { this.remove_OnAudioStop(value); }
        }
        
        event _BelnoNoEvents_OnTextDataStartedEventHandler _BelnoNoEvents_Event.OnTextDataStarted
        {
            add { this.add_OnTextDataStarted(value); }
            remove { this.remove_OnTextDataStarted(value); }
        }
        
        event _BelnoNoEvents_OnTextDataDoneEventHandler _BelnoNoEvents_Event.OnTextDataDone
        {
            add { this.add_OnTextDataDone(value); }
            remove { this.remove_OnTextDataDone(value); }
        }
        
        event _BelnoNoEvents_OnBookmarkEventHandler _BelnoNoEvents_Event.OnBookmark
        {
            add { this.add_OnBookmark(value); }
            remove { this.remove_OnBookmark(value); }
        }
        
        event _BelnoNoEvents_OnVisemeEventHandler _BelnoNoEvents_Event.OnViseme
        {
            add { this.add_OnViseme(value); }
            remove { this.remove_OnViseme(value); }
        }
        
        /// <summary>
        /// Ends every registration still advised and lets go of the connection point, so that a
        /// later add connects anew.
        /// </summary>
        public void Finalize()
        {
            // Taking the lock on this instance serializes teardown with any other code that locks
            // the same provider object.
            lock (this)
            {
                // A null connection point means there is nothing to unadvise, so a second call to
                // Finalize does nothing.
                if ((m_ConnectionPoint != null))
                {
                    foreach (_BelnoNoEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
                    {
                        // Returning each sink's cookie tells the connection point to stop calling
                        // that sink.
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                    }
                    // ReleaseComObject decrements the runtime callable wrapper's reference count
                    // on the connection point.
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    // Clearing both fields puts the provider back in the state that the null check
                    // above tests for.
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
        }
    }
    
    
    /// <summary>
    /// The interface is dual and can be called through the vtable as well as IDispatch.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDispatchable|TypeLibTypeFlags.FDual)]
    [Guid("0C8D1B61-F189-44B0-A4BE-CE5EB5AE95B1")]
    [ComImport()]
    public interface BelnoNo
    {
        
        /// <summary>
        /// Dispatch IDs 1 through 25 fix each method's identity for late-bound IDispatch callers.
        /// InternalCall marks the bodies as supplied by the runtime's COM interop, not by managed
        /// code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        bool Init([In()] [MarshalAs(UnmanagedType.BStr)] string sFlags, [In()] [MarshalAs(UnmanagedType.BStr)] string sKey);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        bool SelectVoice([In()] [MarshalAs(UnmanagedType.BStr)] string sId);
        
        /// <summary>
        /// UnmanagedType.Struct on an object return means a VARIANT, so the caller receives a boxed
        /// value and must check its runtime type before using it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object SpeakToFile([In()] [MarshalAs(UnmanagedType.BStr)] string sFlags, [In()] [MarshalAs(UnmanagedType.BStr)] string sText, [In()] [MarshalAs(UnmanagedType.BStr)] string sFileName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        bool DeleteFile([In()] [MarshalAs(UnmanagedType.BStr)] string sFileName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ReadFile([In()] [MarshalAs(UnmanagedType.BStr)] string sFileName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetVoiceCount();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetVoiceName([In()] int nIndex);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetVoiceParam([In()] [MarshalAs(UnmanagedType.BStr)] string pSelector);
        
        /// <summary>
        /// GetError returns a BSTR converted directly to a string, not a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetError();
        
        /// <summary>
        /// The dwSpeakData parameter has the same name and type as the first argument of four sink
        /// callbacks: OnViseme, OnBookmark, OnTextDataDone and OnTextDataStarted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        bool Speak([In()] [MarshalAs(UnmanagedType.BStr)] string sFlags, [In()] [MarshalAs(UnmanagedType.BStr)] string sText, [In()] int dwSpeakData);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        bool Stop();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        bool Pause([In()] bool bExecute);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        bool Resume([In()] bool bExecute);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetStatus();
        
        /// <summary>
        /// Free returns nothing, so unlike Stop, Pause and Resume it gives the caller no bool
        /// result to check.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void Free();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetRate();
        
        /// <summary>
        /// The rate, pitch and volume setters each take a plain int and return a bool. Their
        /// matching getters return VARIANTs instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        bool SetRate([In()] int nRate);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetPitch();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        bool SetPitch([In()] int nPitch);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetVolume();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        bool SetVolume([In()] int nVolumePercent);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        bool AdjustDialog([In()] int hWndParent);
        
        /// <summary>
        /// Like SpeakToFile, WavToMp3 takes a flags string before its file names and returns a
        /// VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object WavToMp3([In()] [MarshalAs(UnmanagedType.BStr)] string sFlags, [In()] [MarshalAs(UnmanagedType.BStr)] string sFileNameIn, [In()] [MarshalAs(UnmanagedType.BStr)] string sFileNameOut);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        bool SetTempPath([In()] [MarshalAs(UnmanagedType.BStr)] string sPath);
        
        /// <summary>
        /// The last declared call, at dispatch ID 25. It takes no arguments and returns a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetDefaultVoice();
    }
}
