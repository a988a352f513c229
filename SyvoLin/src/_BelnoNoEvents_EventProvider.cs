/*
 * Connects .NET handlers for six events to a COM object through its connection point. The
 * constructor keeps the object as a connection point container. The first add of any handler looks
 * up the connection point for the _BelnoNoEvents type. Every add then advises a new sink helper
 * that holds just that one delegate, and records the helper in a list shared by all six events.
 * Each remove unadvises the first helper with an equal delegate for its event, and drops the
 * connection point and list once the last helper goes, so a later add looks them up again. Adds
 * and removes all lock on the instance.
 */
namespace SyvoLin {
    using System.Runtime.InteropServices;
    
    
    internal sealed partial class _BelnoNoEvents_EventProvider : _BelnoNoEvents_Event, System.IDisposable {
        
        /// <summary>
        /// Set only by the constructor and read by Init each time the connection point has to be
        /// looked up again.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds helpers of every event kind in one list. It is null until the first add and
        /// becomes null again after the last helper is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null means not yet looked up, or released after the last removal. The add methods test
        /// this field, not the list, to decide whether Init must run.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Looks up the connection point by the GUID of the _BelnoNoEvents type and starts an empty
        /// helper list. It replaces any list already held, so the add methods call it only while
        /// m_ConnectionPoint is null.
        /// </summary>
        private void Init() {

            // The GUID is copied to a local because FindConnectionPoint takes it by ref, and a
            // property value cannot be passed by ref.
            System.Guid g = typeof(_BelnoNoEvents).GUID;
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out m_ConnectionPoint);
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Adding the same delegate twice makes two helpers and two subscriptions, so it takes two
        /// removes to end both.
        /// </summary>
        public void add_OnViseme(_BelnoNoEvents_OnVisemeEventHandler value) {
            lock (this) {
                if ((m_ConnectionPoint == null)) {
                    this.Init();
                }
                _BelnoNoEvents_SinkHelper sinkHelper = new _BelnoNoEvents_SinkHelper();
                // Advise writes the cookie straight into the helper, and the remove methods later
                // pass that cookie to Unadvise. If Advise throws, the helper is never added to the
                // list.
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_OnVisemeDelegate = value;
                // A helper left out of the list could never be found, and so never unadvised, by
                // the remove methods.
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        
        /// <summary>
        /// Only the first helper whose viseme delegate equals value is removed. A null or unknown
        /// value matches nothing and leaves all state unchanged.
        /// </summary>
        public void remove_OnViseme(_BelnoNoEvents_OnVisemeEventHandler value) {
            lock (this) {
                // Counts helpers for all events, not just this one. Example: one viseme and one
                // bookmark handler give 2, so removing the viseme one keeps the connection. With no
                // list (no handler attached) the count is 0 and nothing changes.
                int eventCount = ((m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count);
                for (int index = 0; (index < eventCount); index = (index + 1)) {
                    _BelnoNoEvents_SinkHelper sinkHelper = ((_BelnoNoEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                    // Helpers made by the other add methods have a null viseme delegate, so this
                    // check skips them.
                    if (((sinkHelper.m_OnVisemeDelegate != null) 
                                && sinkHelper.m_OnVisemeDelegate.Equals(value))) {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        // eventCount was read before RemoveAt, so a value above 1 means other
                        // helpers remain and the connection must stay. Breaking at once also stops
                        // the loop from indexing past the now shorter list.
                        if ((eventCount > 1)) {
                            break;
                        }
                        // The last helper is gone, so clearing both fields makes the next add call
                        // Init again. Example: one viseme handler is added and then removed;
                        // eventCount is 1, so both fields end up null.
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Follows the add_OnViseme steps but stores the delegate in the helper's bookmark field.
        /// </summary>
        public void add_OnBookmark(_BelnoNoEvents_OnBookmarkEventHandler value) {
            lock (this) {
                if ((m_ConnectionPoint == null)) {
                    this.Init();
                }
                _BelnoNoEvents_SinkHelper sinkHelper = new _BelnoNoEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_OnBookmarkDelegate = value;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        
        /// <summary>
        /// Matches only the bookmark delegate, so a handler that was added under another event is
        /// not found here.
        /// </summary>
        public void remove_OnBookmark(_BelnoNoEvents_OnBookmarkEventHandler value) {
            lock (this) {
                int eventCount = ((m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count);
                for (int index = 0; (index < eventCount); index = (index + 1)) {
                    _BelnoNoEvents_SinkHelper sinkHelper = ((_BelnoNoEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                    if (((sinkHelper.m_OnBookmarkDelegate != null) 
                                && sinkHelper.m_OnBookmarkDelegate.Equals(value))) {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if ((eventCount > 1)) {
                            break;
                        }
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Follows the add_OnViseme steps, storing the delegate in the text data done field.
        /// </summary>
        public void add_OnTextDataDone(_BelnoNoEvents_OnTextDataDoneEventHandler value) {
            lock (this) {
                if ((m_ConnectionPoint == null)) {
                    this.Init();
                }
                _BelnoNoEvents_SinkHelper sinkHelper = new _BelnoNoEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_OnTextDataDoneDelegate = value;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        
        /// <summary>
        /// Matches only the text data done delegate. Removing the last helper of any kind clears
        /// the connection.
        /// </summary>
        public void remove_OnTextDataDone(_BelnoNoEvents_OnTextDataDoneEventHandler value) {
            lock (this) {
                int eventCount = ((m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count);
                for (int index = 0; (index < eventCount); index = (index + 1)) {
                    _BelnoNoEvents_SinkHelper sinkHelper = ((_BelnoNoEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                    if (((sinkHelper.m_OnTextDataDoneDelegate != null) 
                                && sinkHelper.m_OnTextDataDoneDelegate.Equals(value))) {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if ((eventCount > 1)) {
                            break;
                        }
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Follows the add_OnViseme steps, storing the delegate in the text data started field.
        /// </summary>
        public void add_OnTextDataStarted(_BelnoNoEvents_OnTextDataStartedEventHandler value) {
            lock (this) {
                if ((m_ConnectionPoint == null)) {
                    this.Init();
                }
                _BelnoNoEvents_SinkHelper sinkHelper = new _BelnoNoEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_OnTextDataStartedDelegate = value;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        
        /// <summary>
        /// Matches only the text data started delegate and removes at most one helper per call.
        /// </summary>
        public void remove_OnTextDataStarted(_BelnoNoEvents_OnTextDataStartedEventHandler value) {
            lock (this) {
                int eventCount = ((m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count);
                for (int index = 0; (index < eventCount); index = (index + 1)) {
                    _BelnoNoEvents_SinkHelper sinkHelper = ((_BelnoNoEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                    if (((sinkHelper.m_OnTextDataStartedDelegate != null) 
                                && sinkHelper.m_OnTextDataStartedDelegate.Equals(value))) {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if ((eventCount > 1)) {
                            break;
                        }
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Follows the add_OnViseme steps, storing the delegate in the audio stop field.
        /// </summary>
        public void add_OnAudioStop(_BelnoNoEvents_OnAudioStopEventHandler value) {
            lock (this) {
                if ((m_ConnectionPoint == null)) {
                    this.Init();
                }
                _BelnoNoEvents_SinkHelper sinkHelper = new _BelnoNoEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_OnAudioStopDelegate = value;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        
        /// <summary>
        /// Matches only the audio stop delegate. Example: with one audio stop handler and one audio
        /// start handler, eventCount is 2, so removing the stop handler keeps the connection open
        /// for the start handler.
        /// </summary>
        public void remove_OnAudioStop(_BelnoNoEvents_OnAudioStopEventHandler value) {
            lock (this) {
                int eventCount = ((m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count);
                for (int index = 0; (index < eventCount); index = (index + 1)) {
                    _BelnoNoEvents_SinkHelper sinkHelper = ((_BelnoNoEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                    if (((sinkHelper.m_OnAudioStopDelegate != null) 
                                && sinkHelper.m_OnAudioStopDelegate.Equals(value))) {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if ((eventCount > 1)) {
                            break;
                        }
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Follows the add_OnViseme steps, storing the delegate in the audio start field.
        /// </summary>
        public void add_OnAudioStart(_BelnoNoEvents_OnAudioStartEventHandler value) {
            lock (this) {
                if ((m_ConnectionPoint == null)) {
                    this.Init();
                }
                _BelnoNoEvents_SinkHelper sinkHelper = new _BelnoNoEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_OnAudioStartDelegate = value;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        
        /// <summary>
        /// Matches only the audio start delegate and releases the connection when it removes the
        /// sole remaining helper.
        /// </summary>
        public void remove_OnAudioStart(_BelnoNoEvents_OnAudioStartEventHandler value) {
            lock (this) {
                int eventCount = ((m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count);
                for (int index = 0; (index < eventCount); index = (index + 1)) {
                    _BelnoNoEvents_SinkHelper sinkHelper = ((_BelnoNoEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                    if (((sinkHelper.m_OnAudioStartDelegate != null) 
                                && sinkHelper.m_OnAudioStartDelegate.Equals(value))) {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if ((eventCount > 1)) {
                            break;
                        }
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if container does not implement
        /// UCOMIConnectionPointContainer. No connection point is looked up until the first add.
        /// </summary>
        public _BelnoNoEvents_EventProvider(object container) {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.UCOMIConnectionPointContainer)(container));
        }

        /// <summary>
        /// Calls Finalize directly, then tells the GC not to run the finalizer for this object
        /// again.
        /// </summary>
        public void Dispose() {
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
}
