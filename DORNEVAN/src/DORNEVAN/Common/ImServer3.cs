/*
 * Brokers measurement jobs between callers and remote stations. PostMeasurement records each job
 * in two per-sensor maps and sends it, split into parts, to a regional SQS queue or to the API
 * queue. Background threads pull feedback and results back in and match them to the job by sensor
 * and unique id. Callers poll ReceiveResult, which hands out feedback once and then final results.
 * A repost thread resends jobs that failed with a retriable code or timed out, giving each resend
 * a new unique id and raising RepostMeasurement. Map access happens under the _syncRoot lock, and
 * Create must succeed before Instance returns anything but null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Configuration;

namespace dornevan.common
{
	/// <summary>
	/// Instances come only from Create, which publishes the one shared through Instance.
	/// </summary>
	public class ImServer3
	{
	    /// <summary>
	    /// Data for QueueOverflow. SensorId is the refused job's sensor, StalledMeasurementCount is
	    /// how many jobs that sensor already had posted, and QueueSize is how many sensors had
	    /// posted jobs at that moment.
	    /// </summary>
	    public class QueueOverflowEventArgs : System.EventArgs
	    {
	        private int _queueSize;
	        private int _sensorId;
	        private int _stalledMeasurementCount;
	        private object _owner;

	        public object Owner 
	        {
	            get { return _owner; }
	        }
	        public int QueueSize 
	        { 
		        get { return _queueSize; }
	        }
	        public int SensorId 
	        {
	            get { return _sensorId; }
	        }
	        public int StalledMeasurementCount 
	        { 
		        get { return _stalledMeasurementCount; }
	        }
            public QueueOverflowEventArgs(object owner, int sensorId, int stalledMeasurements, int queueSize)
		    {
                _owner = owner;
                _sensorId = sensorId;
                _stalledMeasurementCount = stalledMeasurements;
                _queueSize = queueSize;
		    }
	    }

	    public delegate void QueueOverflowEventHandler(object sender, QueueOverflowEventArgs e);

	    /// <summary>
	    /// Data for RepostMeasurement, linking the old unique id to the new one so subscribers can
	    /// follow a job across resends. TimedOut is true with ErrorCode 0 for a timeout resend, and
	    /// false with the station's return code for a failed one. TagOriginal is the job's station
	    /// tag and TagExclude the station it must avoid.
	    /// </summary>
	    public class RepostMeasurementEventArgs : System.EventArgs
	    {
	        private int _sensorId;
	        private object _owner;
	        private int _errorCode;
	        private bool _timedOut;
	        private int _retriesLeft;
            private Guid _uniqueNew;
            private Guid _uniqueOld;
            private string _tagOriginal;
            private string _tagExclude;

            public string TagOriginal
            {
                get { return _tagOriginal; }
            }
            public string TagExclude
            {
                get { return _tagExclude; }
            }
            public Guid UniqueOld
            {
                get { return _uniqueOld; }
            }
            public Guid UniqueNew
            {
                get { return _uniqueNew; }
            }
            public int RetriesLeft
            {
                get { return _retriesLeft;  }
            }
            public int ErrorCode
            {
                get { return _errorCode; }
            }
            public bool TimedOut
            {
                get { return _timedOut; }
            }
            public object Owner
            {
                get { return _owner; }
            }
            public int SensorId 
            {
                get { return _sensorId; }
            }
            public RepostMeasurementEventArgs( 
                object owner, int sensorId, int errCode, bool bTimedOut, int retriesLeft, 
                Guid uniqueOld, Guid uniqueNew, string tagOrig, string tagExclude )
		    {
                _owner = owner;
                _sensorId = sensorId;
                _errorCode = errCode;
                _timedOut = bTimedOut;
                _retriesLeft = retriesLeft;
                _uniqueOld = uniqueOld;
                _uniqueNew = uniqueNew;
                _tagOriginal = tagOrig;
                _tagExclude = tagExclude;
		    }
	    }

        public delegate void RepostMeasurementEventHandler(object sender, RepostMeasurementEventArgs e);
        public event QueueOverflowEventHandler QueueOverflow;
        public event RepostMeasurementEventHandler RepostMeasurement;
        /// <summary>
        /// The subscriber supplies the auth token passed to the API queue for IDRONE posts; it
        /// receives the job's owner object as its sender argument.
        /// </summary>
        public delegate string GetProfileAuthTokenEventHandler(object sender);

        public event GetProfileAuthTokenEventHandler GetProfileAuthToken;

        /// <summary>
        /// The subscriber supplies the drone list passed to the API queue for IDRONE posts, again
        /// receiving the owner object as sender.
        /// </summary>
        public delegate List<String> GetIDronesForSensorEventHandler(object sender);

        public event GetIDronesForSensorEventHandler GetIDronesForSensor;

        /// <summary>
        /// Called from _InsertMeasurement, so handlers run on the posting thread while _syncRoot is
        /// held. Copying the event to a local keeps a concurrent unsubscribe from nulling it
        /// between the check and the call.
        /// </summary>
        private void _OnQueueOverflow( object owner, int sensorId, int stalledMeasurements, int queueSize )
		{
		    Trace.WriteLine("ImServer: queue overflow detected: " + queueSize);

		    QueueOverflowEventHandler handler = QueueOverflow;
			if( null == handler ) return;
			QueueOverflowEventArgs e = new QueueOverflowEventArgs( owner, sensorId, stalledMeasurements, queueSize );
			handler.Invoke(this, e);
		}

        /// <summary>
        /// Called only from the repost passes, so handlers run on the repost thread while it holds
        /// _syncRoot; a handler that posts on that same thread re-enters the lock, since Monitor
        /// locks are re-entrant.
        /// </summary>
        private void _OnRepostMeasurement(
            object owner, int sensorId, int errCode, bool bTimedOut, int retriesLeft,
            Guid uniqueOld, Guid uniqueNew, string tagOrig, string tagExclude)
        {
            Trace.WriteLine("ImServer: reposted measurement for sensor " + sensorId);

            RepostMeasurementEventHandler handler = RepostMeasurement;
            if (null == handler) return;
            RepostMeasurementEventArgs e = new RepostMeasurementEventArgs(
                owner, sensorId, errCode, bTimedOut, retriesLeft, 
                uniqueOld, uniqueNew, tagOrig, tagExclude);
            handler.Invoke(this, e);
        }

        /// <summary>
        /// Without a subscriber the IDRONE post gets an empty drone list and a fatal log entry
        /// rather than an exception.
        /// </summary>
        private List<string> _GetIDronesForSensor(object owner)
        {
            Trace.WriteLine("ImServer: _GetIDronesForSensor");

            GetIDronesForSensorEventHandler handler = GetIDronesForSensor;
            if (null == handler)
            {
                Log.Fatal("ImServer: _GetIDronesForSensor: no handler for GetIDronesForSensor");
                return new List<string>();
            }
            else
                return handler.Invoke(owner);
        }

        /// <summary>
        /// Same pattern as for drones: a missing subscriber yields an empty token and a fatal log
        /// entry.
        /// </summary>
        private string _GetProfileAuthToken(object owner)
        {
            Trace.WriteLine("ImServer: _GetProfileAuthToken");

            GetProfileAuthTokenEventHandler handler = GetProfileAuthToken;
            if (null == handler)
            {
                Log.Fatal("ImServer: _GetProfileAuthToken: no handler for GetProfileAuthToken");
                return string.Empty;
            }
            else
                return handler.Invoke(owner);
        }

        /// <summary>
        /// Region codes passed as PostMeasurement's region argument and derived from a tag prefix
        /// when reposting; PostMeasurement switches on WORLD through IDRONE.
        /// </summary>
        public const int TEST = 999;
        public const int WORLD = 0;
        public const int US = 1;
        public const int EU = 2;
        public const int AP = 3;
        public const int IDRONE = 4;
        /// <summary>
        /// Pause after each receive or repost pass, taken outside the lock so callers of
        /// PostMeasurement and ReceiveResult can get in between passes.
        /// </summary>
        private const int SLEEP_MILLISECONDS_BEFORE_NEXT_INTERNAL_RECEIVE = 50;
        /// <summary>
        /// Upper size of each part ToStringMultipart produces; a longer job goes to its queue as
        /// several messages.
        /// </summary>
        private const int MAX_MESSAGE_PART = 5000;
        /// <summary>
        /// Limit on the number of sensor keys in _postedMeasurements, not on the number of jobs;
        /// _InsertMeasurement refuses new jobs once it is exceeded.
        /// </summary>
        private const int MAX_QUEUE_SIZE = 1000;
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger( typeof(ImServer3) );
        /// <summary>
        /// Read once when the type initializes, so the setting must exist and parse as a boolean.
        /// When it is false the API receive methods return false at once.
        /// </summary>
        private static readonly bool iDroneModeEnabled = bool.Parse(ConfigurationManager.AppSettings["iDroneModeEnabled"]);

        /// <summary>
        /// One record per unique id, joining a sent job with the feedback and final result that
        /// arrive for it. Records created from an unmatched incoming message have no measurement
        /// and hold -1 in timeout and retries, which keeps them out of timeout reposting. timeout
        /// is in minutes, added to the job's timestamp; retries keeps the initial retry count while
        /// the job's own _retriesLeft counts down.
        /// </summary>
        private class Result
        {
            public Guid uniqueId;
            public ImResultMsg feedback;
            public ImResultMsg result;
            public ImMeasurementMsg measurement;
            public object owner;
            public int timeout;
            public int retries;
        }

        /// <summary>
        /// Set only by a successful Create.
        /// </summary>
        private static ImServer3 _instance;
        private string _tag;
        private SQSQueue _queueMeasurementsWORLD;
        private SQSQueue _queueMeasurementsUS;
        private SQSQueue _queueMeasurementsEU;
        private SQSQueue _queueMeasurementsAP;
        private APIQueue _queueMeasurementsIDRONE;
        private SQSQueue _queueResults;
        private Thread _receiverThreadSQS = null;
        private Thread _receiverThreadAPI = null;
        private Thread _repostThread = null;
        private object _syncRoot = new Object();
        /// <summary>
        /// Copied from Create's bTest; when set, incoming feedback or results with no matching
        /// record are dropped instead of stored.
        /// </summary>
        private bool _loseMeasurements;
        /// <summary>
        /// Sensor id to jobs sent and still awaiting a final result. A key is removed when its list
        /// empties, so Count is the number of sensors with pending jobs. The timeout pass walks
        /// this map.
        /// </summary>
        private readonly Dictionary<int,List<ImMeasurementMsg>> _postedMeasurements = 
            new Dictionary<int,List<ImMeasurementMsg>>();
        /// <summary>
        /// Sensor id to Result records in insertion order; ReceiveResult and the failed-job repost
        /// pass read it.
        /// </summary>
        private readonly Dictionary<int,List<Result>> _availableResults = 
            new Dictionary<int,List<Result>>();

        /// <summary>
        /// Private so the only way to get an instance is Create.
        /// </summary>
        private ImServer3() {}

        /// <summary>
        /// Gives the first record for the sensor with the given id. A missing sensor key throws
        /// KeyNotFoundException inside and is reported as false with res null.
        /// </summary>
        private bool _LookupResultsExact( int sensorId, Guid unique, out Result res )
        {
            res = null;
            try
            {
                List<Result> list = _availableResults[sensorId];
                foreach( Result r in list.Where( r => r.uniqueId == unique ) )
                {
                    res = r;
                    return true;
                }
            }
            catch (Exception) {}
            return false;
        }

        /// <summary>
        /// Returns the live list, not a copy, so removals through _RemoveResults change what the
        /// caller holds.
        /// </summary>
        private bool _LookupResults(int sensorId, out List<Result> list)
        {
            list = null;
            try
            {
                list = _availableResults[sensorId];
                return true;
            }
            catch (Exception) {}
            return false;
        }

        /// <summary>
        /// Drops the key once its list is empty, keeping the sensor count used by the overflow
        /// check accurate; an unknown sensor or job is ignored.
        /// </summary>
        private void _RemoveMeasurement( int sensorId, ImMeasurementMsg mes )
        {
            try
            {
                List<ImMeasurementMsg> list = _postedMeasurements[sensorId];
                list.Remove(mes);
                if (0 == list.Count) _postedMeasurements.Remove(sensorId);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same rule for results: an emptied sensor list is dropped and an unknown sensor or record
        /// is ignored.
        /// </summary>
        private void _RemoveResults(int sensorId, Result res)
        {
            try
            {
                List<Result> list = _availableResults[sensorId];
                list.Remove(res);
                if (0 == list.Count) _availableResults.Remove(sensorId);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Creates the sensor's list on first use, when the indexer throws for the missing key.
        /// </summary>
        private void _InsertResults( int sensorId, Result res )
        {
            List<Result> list = null;
            try
            {
                list = _availableResults[sensorId];
            }
            catch (Exception)
            {
                list = new List<Result>();
                _availableResults[sensorId] = list;
            }
            list.Add( res );
        }

        /// <summary>
        /// Registers a job before it is sent by adding it to the sensor's posted list and adding a
        /// matching Result record, or refuses it. Refusal raises QueueOverflow and returns false
        /// when more than MAX_QUEUE_SIZE sensors have posted jobs, or when the sensor already holds
        /// more jobs than initialRetries. With initialRetries 2, a fourth pending job for one
        /// sensor is refused because the list already has 3. A new sensor's list is added before
        /// the check, so it counts toward the sensor total.
        /// </summary>
        private bool _InsertMeasurement(
            object owner, ImMeasurementMsg mes, int timeout, int initialRetries)
        {
            try
            {
                List<ImMeasurementMsg> list = null;
                try
                {
                    list = _postedMeasurements[mes._sensorId];
                }
                catch (Exception)
                {
                    list = new List<ImMeasurementMsg>();
                    _postedMeasurements[mes._sensorId] = list;
                }

                if( _postedMeasurements.Count > MAX_QUEUE_SIZE || list.Count > initialRetries )
                {
                    _OnQueueOverflow( owner, mes._sensorId, list.Count, _postedMeasurements.Count );
                    return false;
                }

                list.Add(mes);

                Result res = new Result();
                res.uniqueId = mes._uniqueId;
                res.measurement = mes;
                res.owner = owner;
                res.timeout = timeout;
                res.retries = initialRetries;
                _InsertResults(mes._sensorId, res);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Feedback attaches to the job's record when one exists; otherwise a record holding only
        /// the feedback is stored, so _PopFeedback can still hand it out once and then discard it.
        /// </summary>
        private void _InsertFeedback(ImResultMsg res)
        {
            Result r;
            if (_LookupResultsExact(res._sensorId, res._uniqueId, out r))
            {
                r.feedback = res;
            }
            else
            {
                if (_loseMeasurements) return; // test mode, measurement does not come

                r = new Result();
                r.feedback = res;
                r.uniqueId = res._uniqueId;
                r.timeout = -1;  // missing in the list for some reason
                r.retries = -1;  // missing in the list for some reason
                _InsertResults(res._sensorId, r);
            }
        }

        /// <summary>
        /// A result attaches to its record and takes the job off the posted map, which ends timeout
        /// tracking for it. Whether the job is final or resent is decided later by _PopResult and
        /// the repost pass from its return code and retries left.
        /// </summary>
        private void _InsertResult(ImResultMsg res)
        {
            Result r;
            if (_LookupResultsExact(res._sensorId, res._uniqueId, out r))
            {
                r.result = res;
                if (null != r.measurement)
                {
                    _RemoveMeasurement(res._sensorId, r.measurement); // it's not posted anymore
                }
            }
            else
            {
                if (_loseMeasurements) return; // test mode, measurement does not come

                r = new Result();
                r.uniqueId = res._uniqueId;
                r.result = res;
                r.timeout = -1;  // missing in the list for some reason
                r.retries = -1;  // missing in the list for some reason
                _InsertResults(res._sensorId, r);
            }
        }

        /// <summary>
        /// Looks only at the oldest record for the sensor, so feedback behind a record without
        /// feedback waits. The feedback is cleared after reading so it is returned once. A record
        /// holding nothing but feedback is removed and false is returned even though the out values
        /// are set; ReceiveResult then calls _PopResult, which resets them.
        /// </summary>
        private bool _PopFeedback(
            int sensorId, out ImResultMsg res, out ImMeasurementMsg mes, out object owner )
        {
            res = null;
            mes = null;
            owner = null;
            List<Result> list;
            if( _LookupResults(sensorId, out list) )
            {
                if( list.Count > 0 )
                {
                    Result r = list[0];
                    if (null != r.feedback)
                    {
                        res = r.feedback;
                        mes = r.measurement;
                        owner = r.owner;
                        r.feedback = null; // show only once
                        if (null == r.measurement && null == r.result)
                        {
                            _RemoveResults(sensorId, r);
                            return false;   // never poped result, not returning true!
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns and removes the first record whose result is final: a return code of 1, no job
        /// attached, or no retries left on the job. A result with code 2 on a job with one retry
        /// left stays in place for _RepostFailedMeasurements to resend.
        /// </summary>
        private bool _PopResult(
            int sensorId, out ImResultMsg res, out ImMeasurementMsg mes, out object owner )
        {
            res = null;
            mes = null;
            owner = null;
            List<Result> list;
            if( _LookupResults( sensorId, out list ) )
            {
                foreach( Result r in list.Where( 
                    r=>null != r.result && ( r.result._retCode == 1 || null == r.measurement || 0 >= r.measurement._retriesLeft ) ) )
                {
                    res = r.result;
                    mes = r.measurement;
                    owner = r.owner;
                    _RemoveResults( sensorId, r );
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// One poll of the results queue. Unparseable messages, results older than 60 minutes and
        /// accepted results are deleted from the queue; results carrying another server's tag are
        /// rejected instead, so only this server's results are stored. Deletion happens before
        /// insertion, so the message leaves the queue even if storing it then fails.
        /// </summary>
        private bool _InternalReceiveSQS()
        {
            Amazon.SQS.Model.Message msg = _queueResults.Receive();
            if (null == msg) return false;
            ImResultMsg res = ImResultMsg.FromString(msg.Body);
            if (null == res)
            {
                Trace.WriteLine("ImServer: Deleting invalid message from the results queue");
                _queueResults.Delete(msg);
                return false;
            }

            // Example: a result stamped 61 minutes ago is earlier than now minus 60 minutes, so it
            // is deleted.
            DateTime now = System.DateTime.UtcNow;
            now = now.AddMinutes(-60);
            if (now > res._timestamp)
            {
                Trace.WriteLine(
                    "ImServer: Deleting expired result: tag = " + res._serverTag +
                    "; unique = " + res._uniqueId +
                    "; ip = " + res._clientTag +
                    "; sensorId = " + res._sensorId);

                _queueResults.Delete(msg);
                return false;
            }
            
            if (res._serverTag != _tag)
            {
                Trace.WriteLine(
                    "ImServer: rejected result: tag = " + res._serverTag +
                    "; unique = " + res._uniqueId +
                    "; ip = " + res._clientTag +
                    "; sensorId = " + res._sensorId);

                _queueResults.Reject(msg);
                return false;
            }

            _queueResults.Delete(msg);

            // Feedback fills the record's feedback slot; anything else is stored as the result,
            // final or retriable.
            if (res.IsFeedbackMessage)
            {
                Trace.WriteLine(
                    "ImServer: received feedback: unique = " + res._uniqueId +
                    "; ip = " + res._clientTag +
                    "; sensorId = " + res._sensorId);

                _InsertFeedback(res);
            }
            else
            {
                Trace.WriteLine(
                    "ImServer: received result: unique = " + res._uniqueId +
                    "; ip = " + res._clientTag +
                    "; sensorId = " + res._sensorId);

                _InsertResult(res);
            }
            return true;
        }

        /// <summary>
        /// Same 60-minute expiry as the SQS path, but nothing is deleted here, and every API
        /// message is stored as a result, never as feedback.
        /// </summary>
        private bool _InternalReceiveAPI()
        {
            if (!iDroneModeEnabled)
                return false;

            ImResultMsg res = _queueMeasurementsIDRONE.ReceiveResult();
            if (null == res)
            {
                Trace.WriteLine("ImServer: NULL result received from the APIQueue");
                return false;
            }

            // skip old results
            DateTime now = DateTime.UtcNow;
            now = now.AddMinutes(-60);
            if (now > res._timestamp)
            {
                Trace.WriteLine(
                    "ImServer: Deleting expired result from API: tag = " + res._serverTag +
                    "; unique = " + res._uniqueId +
                    "; ip = " + res._clientTag +
                    "; sensorId = " + res._sensorId);

                return false;
            }

            Trace.WriteLine(
                "ImServer: received result from API: unique = " + res._uniqueId +
                "; ip = " + res._clientTag +
                "; sensorId = " + res._sensorId);

            _InsertResult(res);
            return true;
        }
        /// <summary>
        /// Resends each job whose result has a code other than 1 while the job still has retries
        /// left. Each resend removes the old record, decrements _retriesLeft on the same message
        /// object and calls PostMeasurement, which re-enters _syncRoot on this thread and gives the
        /// job a new unique id and timestamp. The stored timeout and initial retry count are passed
        /// along, so the overflow limit and the next deadline are computed as on the first post.
        /// </summary>
        private void _RepostFailedMeasurements()
        {
            try
            {
                foreach (var entry in _availableResults)
                {
                    List<Result> list = entry.Value;
                    foreach (Result item in list.Where(r=>
                        null != r.result && r.result._retCode != 1 &&  // retriable error
                        null != r.measurement && r.measurement._retriesLeft > 0)) // retriable
                    {
                        _RemoveResults(item.measurement._sensorId, item);

                        Trace.WriteLine(
                            "ImServer: reposting measurement: unique (old) = " + item.measurement._uniqueId +
                            "; sensorId = " + item.measurement._sensorId +
                            "; retries left = " + item.measurement._retriesLeft);

                        item.measurement._retriesLeft--;
                        // For a negative code on a job addressed to no station or to a regional
                        // "ALL" tag, the station that reported the failure goes into
                        // _clientTagExcept.
                        if (item.result._retCode < 0 && (item.measurement._clientTag.Length == 0 || item.measurement._clientTag == "USALL" || item.measurement._clientTag == "EUALL" || item.measurement._clientTag == "APALL" || item.measurement._clientTag == "IDRONEALL"))
                        {
                            item.measurement._clientTagExcept = item.result._clientTag;
                        }

                        // Region comes from the tag prefix; a tag matching none, including an
                        // empty one, stays 0, which is WORLD. "USALL" maps to US and "IDRONEALL"
                        // to IDRONE.
                        int reg = 0;
                        if (item.measurement._clientTag.StartsWith("US")) reg = US;
                        if (item.measurement._clientTag.StartsWith("EU")) reg = EU;
                        if (item.measurement._clientTag.StartsWith("AP")) reg = AP;
                        if (item.measurement._clientTag.StartsWith("IDRONE")) reg = IDRONE;

                        Guid guid;
                        PostMeasurement(item.owner, item.measurement, reg , item.timeout, item.retries, out guid);
                        _OnRepostMeasurement(
                            item.owner, item.measurement._sensorId, item.result._retCode, false, 
                            item.measurement._retriesLeft, item.uniqueId, guid, 
                            item.measurement._clientTag, item.measurement._clientTagExcept );

                        Log.Debug( "ADT: Retries left: " + item.measurement._retriesLeft + ", sensor id: " + item.measurement._sensorId
                            + ", drone name: " + item.result._clientTag + 
                            ", error #: " + item.result._retCode + ", error message: " + item.result._retText
                            + ", screenshot URL: " + item.result._screenshotUrl);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Handles jobs still posted without a result whose deadline, the job's timestamp plus the
        /// record's timeout in minutes, has passed. Example: timeout 45 on a job posted at minute 0
        /// expires after minute 45. Records with timeout -1 are skipped. A job with a timeout under
        /// 30 minutes is dropped outright; otherwise it is closed with a synthetic result or
        /// resent.
        /// </summary>
        private void _RepostTimedoutMeasurements()
        {
            try
            {
                DateTime now = System.DateTime.UtcNow;
                foreach (var entry in _postedMeasurements)
                {
                    List<ImMeasurementMsg> list = entry.Value;
                    foreach (ImMeasurementMsg m in list) // foreach posted message
                    {
                        Result r;
                        if( _LookupResultsExact( m._sensorId, m._uniqueId, out r ) && -1 != r.timeout && null == r.result )
                        {
                            DateTime timeout = m._timestamp.AddMinutes(r.timeout);
                            if( timeout < now )
                            {
                                _RemoveMeasurement(m._sensorId, r.measurement);

                                // Example: timeout 20 removes both the job and its record, so the
                                // caller never gets a result for it; the method then returns and
                                // leaves other expired jobs for the next pass.
                                if (r.timeout < 30) // do not repost
                                {
                                    _RemoveResults(m._sensorId, r);
                                    return;
                                }

                                // r.retries holds the initial retry count, and _retriesLeft goes
                                // down on each repost. When they differ, this is a
                                // retry that timed out. Instead of reposting, a synthetic final
                                // result with code -1 is stored, which _PopResult will hand out
                                // because _retriesLeft is now 0.
                                if (r.retries > r.measurement._retriesLeft) // pretend to have expired
                                {
                                    // no results from other retries, sent the 'no result available' for the first retry
                                    r.measurement._retriesLeft = 0;
                                    r.timeout = -1;
                                    r.result = new ImResultMsg(
                                        r.measurement._uniqueId, r.measurement._clientTag, r.measurement._sensorId,
                                        -1, "1st retry expired, measurement cancelled", 0, "", true,
                                        r.measurement._macroName, "", "", new List<string>(), new List<int>() ); 
                                }
                                else
                                {
                                    // Here the initial retry count is not above _retriesLeft, so
                                    // this is the first try timing out: the old record goes, the
                                    // job is posted again with one fewer retry, and the event
                                    // reports TimedOut with code 0.
                                    _RemoveResults(m._sensorId, r);

                                    Trace.WriteLine(
                                        "ImServer: reposting timed-out measurement: unique (old) = " + m._uniqueId +
                                        "; sensorId = " + m._sensorId +
                                        "; retries left = " + m._retriesLeft);

                                    int reg = 0;
                                    if (m._clientTag.StartsWith("US")) reg = US;
                                    if (m._clientTag.StartsWith("EU")) reg = EU;
                                    if (m._clientTag.StartsWith("AP")) reg = AP;
                                    if (m._clientTag.StartsWith("IDRONE")) reg = IDRONE;

                                    m._retriesLeft--;
                                    Guid guid;
                                    PostMeasurement(r.owner, m, reg , r.timeout, r.retries, out guid);
                                    _OnRepostMeasurement(
                                        r.owner, m._sensorId, 0, true,
                                        r.measurement._retriesLeft, r.uniqueId, guid, 
                                        m._clientTag, m._clientTagExcept );
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Polls the SQS results queue forever, holding the lock only for each single receive.
        /// Exceptions are logged and the loop continues.
        /// </summary>
        private void _ReceiverThreadSQS()
        {
            while (true)
            {
                try
                {
                    lock (_syncRoot)
                        _InternalReceiveSQS();

                    Thread.Sleep(SLEEP_MILLISECONDS_BEFORE_NEXT_INTERNAL_RECEIVE);
                }
                catch (Exception e)
                {
                    Log.Fatal("An exception has occured in the receiver thread! Message: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Same loop for the API queue; when the API mode setting is off each pass returns at once
        /// and the thread just sleeps.
        /// </summary>
        private void _ReceiverThreadAPI()
        {
            while (true)
            {
                try
                {
                    lock (_syncRoot)
                        _InternalReceiveAPI();

                    Thread.Sleep(SLEEP_MILLISECONDS_BEFORE_NEXT_INTERNAL_RECEIVE);
                }
                catch (Exception e)
                {
                    Log.Fatal("An exception has occured in the receiver thread! Message: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Alternates the failed-job and timed-out passes, each under its own lock acquisition so
        /// posting and polling can run between them.
        /// </summary>
        private void _RepostThread()
        {
            while (true)
            {
                try
                {
                    lock (_syncRoot)
                        _RepostFailedMeasurements();

                    Thread.Sleep(SLEEP_MILLISECONDS_BEFORE_NEXT_INTERNAL_RECEIVE);

                    lock (_syncRoot)
                        _RepostTimedoutMeasurements();

                    Thread.Sleep(SLEEP_MILLISECONDS_BEFORE_NEXT_INTERNAL_RECEIVE);

                } catch( Exception e ) {
                    Log.Fatal( "An exception has occured in the repost thread! Message: " + e.Message );
                }
            }
        }

        /// <summary>
        /// Null until Create succeeds.
        /// </summary>
        public static ImServer3 Instance
        {
            get { return _instance; }
        }
        public string Tag { get { return _tag; } }
        /// <summary>
        /// Shorthand that also creates the SQS queues.
        /// </summary>
        public static bool Create( string tag, string keyId, string accessKey, bool bTest ) 
        {
            return Create( tag, keyId, accessKey, bTest, true );
        }

        /// <summary>
        /// Builds a new instance and publishes it as Instance only if every queue is created; any
        /// failure returns false and keeps the previous instance. In test mode all four regions
        /// share the test measurements queue name, the API queue is switched to test mode and
        /// unmatched incoming messages are dropped. With createSQSQueues false the SQS queue
        /// objects exist but Create is never called on them.
        /// </summary>
        public static bool Create(string tag, string keyId, string accessKey, bool bTest, bool createSQSQueues )
        {
            ImServer3 instance = new ImServer3();

            instance._tag = tag;
            instance._queueMeasurementsWORLD = new SQSQueue();
            instance._queueMeasurementsUS = new SQSQueue();
            instance._queueMeasurementsEU = new SQSQueue();
            instance._queueMeasurementsAP = new SQSQueue();
            instance._queueMeasurementsIDRONE = new APIQueue();

            instance._queueResults = new SQSQueue();
            if( createSQSQueues )
            {
                if (!instance._queueResults.Create(keyId, accessKey, bTest ? "im2TestResults" : "im2Results"))
                    return false;
                if (!instance._queueMeasurementsWORLD.Create( keyId, accessKey, bTest ? "im2TestMeasurements" : "im2WORLDMeasurements"  ))
                    return false;
                if (!instance._queueMeasurementsUS.Create(keyId, accessKey, bTest ? "im2TestMeasurements" : "im2USMeasurements" ))
                    return false;
                if (!instance._queueMeasurementsEU.Create(keyId, accessKey, bTest ? "im2TestMeasurements" : "im2EUMeasurements" ))
                    return false;
                if (!instance._queueMeasurementsAP.Create(keyId, accessKey, bTest ? "im2TestMeasurements" : "im2APMeasurements" ))
                    return false;
            }

            instance._queueMeasurementsIDRONE.Test = bTest;

            instance._loseMeasurements = bTest; // we should not fail when measurements are not coming to client
            _instance = instance;
            return true;
        }

		/// <summary>
		/// Sends one job. It stamps a new unique id, this server's tag and the current UTC time on
		/// the message, registers it, then posts it to the region. The message object itself is
		/// stored, so the caller and the repost passes share it. Returns false when registration is
		/// refused or any post fails; on failure the job leaves the posted map.
		/// </summary>
		public bool PostMeasurement( object owner, ImMeasurementMsg mes, int region, int timeout, int initialRetries, out Guid id )
		{
            lock (_syncRoot)
            {
                mes._uniqueId = Guid.NewGuid();
                id = mes._uniqueId;
                mes._serverTag = _tag;               
                mes._timestamp = DateTime.UtcNow;
                // A measurement refused for overflow is not sent.
                if (!_InsertMeasurement(owner, mes, timeout, initialRetries))
                    return false;

                RequireResults saveRequireHar = mes._exportHar;
                RequireResults saveRequirePerf = mes._logPerformance;
                bool saveScrshot = mes._screenshotReqd;
                // Sensor ids 999000 through 999999 count as test sensors: they keep HAR export on
                // every try and take the token and drone list from the owner for IDRONE posts.
                bool bTest = mes._sensorId >= 999000 && mes._sensorId <= 999999;

                // HAR export survives only when retries were requested and none are left. Example:
                // a job with initialRetries 1 and _retriesLeft 1 is blocked; after one repost
                // decrements _retriesLeft to 0 it is allowed.
                if ((0 == initialRetries || 0 != mes._retriesLeft) && !bTest) // HAR is for the 1st try (retry) only
                {
                    Log.Debug( "Blocked har/scrshot/perf for sensor: id = " + mes._sensorId 
                        + ", name = " + mes._macroName + ", initial retries = " 
                        + initialRetries + ", retries left = " + mes._retriesLeft );
                    mes._exportHar = RequireResults.No;
                }

                bool bSucceed = true;

                // Any stops at the first part that fails to post, so later parts are not sent and
                // the job counts as failed. A region value outside the five cases posts nothing
                // and bSucceed stays true.
                string[] messageParts = mes.ToStringMultipart(MAX_MESSAGE_PART);
                switch (region)
                {
                    case WORLD:
                        if (messageParts.Any(t => !_queueMeasurementsWORLD.Post(t)))
                            bSucceed = false;
                        break;
                    case US:
                        if (messageParts.Any(t => !_queueMeasurementsUS.Post(t)))
                            bSucceed = false;
                        break;
                    case EU:
                        if (messageParts.Any(t => !_queueMeasurementsEU.Post(t)))
                            bSucceed = false;
                        break;
                    case AP:
                        if (messageParts.Any(t => !_queueMeasurementsAP.Post(t)))
                            bSucceed = false;
                        break;
                    case IDRONE:
                        if (bTest)
                        {
                            // The owner must be a List<string> whose first item is the auth token
                            // and the rest the drone list; the token is removed from the caller's
                            // list in place.
                            List<string> ownerList = (List<String>)owner;
                            string tokenTest = ownerList[0];
                            ownerList.RemoveAt(0);
                            bSucceed = _queueMeasurementsIDRONE.Post(mes, tokenTest, ownerList);
                        }
                        else
                        {
                            bSucceed = _queueMeasurementsIDRONE.Post(mes, _GetProfileAuthToken(owner), _GetIDronesForSensor(owner));
                        }
                        break;
                }

                // Restores the flags so the stored message, which a repost sends again, keeps what
                // was originally requested.
                mes._exportHar = saveRequireHar;
                mes._logPerformance = saveRequirePerf;
                mes._screenshotReqd = saveScrshot;
    
                if( !bSucceed )
                {
                    _RemoveMeasurement(mes._sensorId, mes);
                    Trace.WriteLine("ImServer: could not post a measurement: unique = " + mes._uniqueId + "; sensorId = " + mes._sensorId);
                    return false;
                }
                Trace.WriteLine("ImServer: posted measurement: unique = " + mes._uniqueId + "; sensorId = " + mes._sensorId );
            }
		    return true;
		}

	    /// <summary>
	    /// Polling entry point. The first call starts the SQS receiver, API receiver and repost
	    /// threads; until then nothing is read from the queues. Pending feedback for the sensor is
	    /// returned before any final result. Returns false when neither is available or an
	    /// exception occurs.
	    /// </summary>
	    public bool ReceiveResult(int sensorId, out ImResultMsg res, out ImMeasurementMsg mes, out object owner)
	    {
	        mes = null;
	        res = null;
            owner = null;
            try
            {
                lock (_syncRoot)
                {
                    // start a receiver thread
                    if (null == _receiverThreadSQS)
                    {
                        _receiverThreadSQS = new Thread(_ReceiverThreadSQS);
                        _receiverThreadSQS.IsBackground = false; // don't stop the process
                        _receiverThreadSQS.Start();
                    }
                    if (null == _receiverThreadAPI)
                    {
                        _receiverThreadAPI = new Thread(_ReceiverThreadAPI);
                        _receiverThreadAPI.IsBackground = false; // don't stop the process
                        _receiverThreadAPI.Start();
                    }

                    // repost measurement thread
                    if (null == _repostThread)
                    {
                        _repostThread = new Thread(_RepostThread);
                        _repostThread.IsBackground = false; // don't stop the process
                        _repostThread.Start();
                    }

                    if (_PopFeedback(sensorId, out res, out mes, out owner))
                    {
                        return true;
                    }

                    // check if any active result is available
                    // pop any available active result
                    if (_PopResult(sensorId, out res, out mes, out owner))
                    {
                        return true;
                    }
                }
            }
            catch (Exception) { }
            return false;
	    }

        /// <summary>
        /// Asks the API queue directly, without touching the maps.
        /// </summary>
        public bool ReceiveFeedbackAPI(string UniqueID)
        {
            if (!iDroneModeEnabled)
                return false;
            return _queueMeasurementsIDRONE.ReceiveFeedback(UniqueID);
        }

        /// <summary>
        /// Reads from the API queue directly by unique id, bypassing the maps. An expired result
        /// returns false but leaves res set.
        /// </summary>
        public bool ReceiveResultByUniqueIDAPI(string UniqueID, out ImResultMsg res)
        {
            if( !iDroneModeEnabled )
            {
                res = null;
                return false;
            }

            res = _queueMeasurementsIDRONE.ReceiveResultByMeasurementUniqueID(UniqueID);
            if ( null == res )
            {
                return false;
            }

            // skip old results
            DateTime now = DateTime.UtcNow;
            now = now.AddMinutes(-60);
            if (now > res._timestamp)
            {
                Trace.WriteLine(
                    "ImServer.ReceiveResultByUniqueIDAPI: Deleting expired result from API: tag = " + res._serverTag +
                    "; unique = " + res._uniqueId +
                    "; ip = " + res._clientTag +
                    "; sensorId = " + res._sensorId);

                return false;
            }

            return true;
        }

	    /// <summary>
	    /// Under the lock, stops all three threads with Thread.Abort, empties both maps and
	    /// disposes the API queue; the SQS queue objects are not touched. Exceptions are swallowed.
	    /// </summary>
	    public void Dispose()
        {
            try
            {
                lock (_syncRoot)
                {
                    if (null != _receiverThreadSQS) _receiverThreadSQS.Abort();
                    if (null != _receiverThreadAPI) _receiverThreadAPI.Abort();
                    if (null != _repostThread) _repostThread.Abort();
                    _postedMeasurements.Clear();
                    _availableResults.Clear();
                    _queueMeasurementsIDRONE.Dispose();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only the posted map is cleared; Result records remain, so feedback and results can still
        /// be matched and handed out, but the timeout pass no longer sees the cleared jobs.
        /// </summary>
        public void ClearPostedMeasurements()
        {
            // This call takes the lock, like the other members that change the maps.
            lock (_syncRoot)
                _postedMeasurements.Clear();
        }

		/// <summary>
		/// Writes the posted jobs to fileName, replacing any existing file, grouped by sensor with
		/// one header line per sensor. Returns false if the file cannot be written.
		/// </summary>
		public bool Dump( string fileName )
		{
		    try
		    {
                using (StreamWriter sw = new StreamWriter(fileName,false))
                {
                    lock (_syncRoot)
                    {
                        sw.WriteLine("----------------------------------------------------------------------------");
                        sw.WriteLine(" Measurements currently in the queue:");
                        sw.WriteLine("----------------------------------------------------------------------------");

                        foreach (var entry in _postedMeasurements)
                        {
                            // Marks whether this sensor's header line has been written yet.
                            bool bFirst = false;
                            List<ImMeasurementMsg> list = entry.Value;
                            foreach (ImMeasurementMsg m in list)
                            {
                                if (!bFirst)
                                {
                                    bFirst = true;
                                    sw.WriteLine();
                                    sw.WriteLine("macro = [" + m._macroName + "] sensorId = " + m._sensorId);
                                }
                                sw.WriteLine(
                                    "[" + m._uniqueId + "] posted at " 
                                    + m._timestamp + "; retries left = " 
                                    + m._retriesLeft + "; station = " + m._clientTag
                                    + "; exclude = " + m._clientTagExcept);
                            }
                        }
                    }
                    sw.Close();
                }
                return true;
		    }
		    catch (Exception)  {}
		    return false;
		}
    }
}
