using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;
using dornevan.common.QueueService;
using log4net;

namespace dornevan.common
{
	/// <summary>
	/// Client for the central queue web service. Creating one starts a thread that purges queued
	/// measurements older than 30 minutes every 10 minutes.
	/// </summary>
	public class APIQueue
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(APIQueue));

		/// <summary>
		/// Read once per process from the AuthenticationToken appSetting and sent with every
		/// request below.
		/// </summary>
		private static readonly string MainServerAuthenticationToken = ConfigurationManager.AppSettings["AuthenticationToken"];

        public bool Test { get; set; }
        
        /// <summary>
        /// 600000 ms = 60000 * 10, which is 10 minutes between purge requests.
        /// </summary>
        private const int SLEEP_MILLISECONDS_BEFORE_NEXT_DELETE_REQUEST = 600000; //60000*10 = 10 Minutes
        private const int MAX_MEASUREMENT_AGE_MINUTES = 30;


        private Thread _deletionThread = null;
        private object _syncRoot = new object();


        public APIQueue()
		{
            _deletionThread = new Thread(_DeletionThread);
            // A foreground thread keeps the process alive until Dispose aborts it.
            _deletionThread.IsBackground = false;
            _deletionThread.Start();
        }


        // latency measurement
        /// <summary>
        ///  Sends a measurement to the server
        /// </summary>
        /// <param name="message">Instance of request of measurement</param>
        /// <param name="profileAuthToken">Authentication token of user received by authenticating profile validity</param>
        /// <returns>true on success otherwise false</returns>
        public bool Post(ImMeasurementMsg message, string profileAuthToken, List<string> drones)
		{
            string debugMessage = null; // for debugging only
			SendMeasurementResponse response = new SendMeasurementResponse();

			try
			{
                // If Device can be accessed by more than one iDrone - remove the excluded iDrone from the list
                if (drones.Count > 1)
                {
                    // The excluded drone is dropped only when several are listed, so a single
                    // drone is kept even if it matches. This changes the caller's list.
                    drones.RemoveAll(x => x == message._clientTagExcept);
                }


                // Reached with an empty list passed in, or after every listed drone was excluded.
                if (drones.Count == 0)
                {
                    Log.Debug("Didn't post measurement to APIQueue. UniqueID: " + message._uniqueId + ", no iDrone is available for the sensor.");
                    return false;
                }

                SendMeasurementRequest request = new SendMeasurementRequest(MainServerAuthenticationToken, profileAuthToken, drones, message);
				Communication managementService = new Communication();
				// Network and XML errors throw here and are logged by the catch, returning false.
				response = new SendMeasurementResponse(managementService.ServerSendMeasurement(request.Serialize()));

                debugMessage = response.debugMessage;
                Log.Debug("Posted measurement to APIQueue. UniqueID: " + message._uniqueId + ", debugMessage: " + debugMessage);
			}
			catch (Exception exc)
			{
				Log.Info("Failed to post measurement. UniqueID: " + message._uniqueId + ", Exception: " + exc.ToString() + ", debugMessage: " + debugMessage);
				return false;
			}

			// processingSuccess 0 means success. Any other code is logged and reported as false.
			if (response.processingSuccess == 0)
			{
				return true;
			}
			else
			{
				Log.Info("Failed to post measurement. UniqueID: " + message._uniqueId + ", debugMessage: " + debugMessage + ", processingSuccess = " + response.processingSuccess);
				return false;
			}
		}

        
        // latency measurement
        // KEEP FOR LEGACY
        public ImResultMsg ReceiveResult()
        {
            // In Test mode this legacy call skips the server and returns null.
            if (Test)
            {
                return null;
            }
            // A null UniqueID is passed through to the server request as is.
            return ReceiveResultByMeasurementUniqueID(null);
        }

        /// <summary>
        /// Receives the result of a measurement from the server
        /// </summary>
        /// <param name="UniqueID">Specifies measurement UniqueID for which the result is requested!</param>
        /// <returns>ImResultMsg of the measurement with the UniqueID</returns>
        public ImResultMsg ReceiveResultByMeasurementUniqueID(string UniqueID)
		{
            // Test mode suppresses only the null-ID legacy call. Requests for a specific ID still
            // reach the server.
            if (Test && UniqueID == null)
            {
                return null;
            }
			string debugMessage = null; // for debugging only.
			
			GetResultRequest request = new GetResultRequest(MainServerAuthenticationToken, UniqueID);
			GetResultResponse response = new GetResultResponse();

			try
			{
				Communication managementService = new Communication();
				response = new GetResultResponse( managementService.ServerGetResult(request.Serialize()) );
				debugMessage = response.debugMessage;

			}
			catch (Exception exc)
			{
				Log.Info("Failed to receive result. Exception: " + exc.ToString() + ", debugMessage: " + debugMessage);
				return null;
			}

			// Null is returned both for failures and when the server sends no result, so callers
			// cannot tell these apart.
			if (response.processingSuccess == 0)
			{
				return response.result;
			}
			else
			{
				Log.Info("Failed to receive result. debugMessage: " + debugMessage);
				return null;
			}
		}


        // latency measurement
        /// <summary>
        /// Gets information about if measurement with given UniqueId is in operation.
        /// </summary>
        /// <param name="UniqueID">UniqueTest measurement ID for which we ask status.</param>
        /// <returns>Boolean that defines is measurement in operation</returns>
        public bool ReceiveFeedback(string UniqueID)
        {
            string debugMessage = null; // for debugging only.

            GetOperationStatusRequest request = new GetOperationStatusRequest(MainServerAuthenticationToken, UniqueID);
            GetOperationStatusResponse response = new GetOperationStatusResponse();

            try
            {
                Communication managementService = new Communication();
                // This response carries its text in debugInfo, not debugMessage.
                response = new GetOperationStatusResponse(managementService.ServerGetMeasurementInOperationStatus(request.Serialize()));
                debugMessage = response.debugInfo;

            }
            catch (Exception exc)
            {
                Log.Info("Failed to receive feedback. Exception: " + exc.ToString() + ", debugMessage: " + debugMessage);
                return false;
            }

            // A failed call also returns false, the same as "not in operation".
            if (response.processingSuccess == 0)
            {
                return response.measurementIsInOperation;
            }
            else
            {
                Log.Info("Failed to receive feedback. debugMessage: " + debugMessage + ", response code: " + response.processingSuccess);
                return false;
            }
        }

        /// <summary>
        /// maxMinutes is the age limit sent to the server. Errors are only logged and never thrown
        /// to the caller.
        /// </summary>
        public void DeleteOldMeasuremenetsFromQueue(int maxMinutes)
        {
            string debugMessage = null; // for debugging only.

            // Throws ArgumentNullException when the AuthenticationToken appSetting is missing or
            // empty. This happens outside the try block.
            DeleteOldMeasurementsRequest request = new DeleteOldMeasurementsRequest(MainServerAuthenticationToken, maxMinutes);
            DeleteOldMeasurementsResponse response = new DeleteOldMeasurementsResponse();

            try
            {
                Communication managementService = new Communication();
                response = new DeleteOldMeasurementsResponse(managementService.ServerDeleteOldMeasurements(request.Serialize()));
                debugMessage = response.debugInfo;

            }
            catch (Exception exc)
            {
                Log.Error("Failed to delete old measurements from API queue feedback. Exception: " + exc.ToString() + ", debugMessage: " + debugMessage);
            }

            // This also runs after a caught exception. The default response then has code 0, so
            // nothing more is logged.
            if (response.processingSuccess != 0)
            {
                Log.Error("Failed to delete old measurements from API queue feedback. debugMessage: " + debugMessage + ", return code: " + response.processingSuccess);
            }
        }

        public void Dispose() { if (_deletionThread != null) _deletionThread.Abort(); }

        
		// PRIVATE

        private void _DeletionThread()
        {
            while (true)
            {
                try
                {
                    // The lock is held only for the request, not for the sleep. No other code
                    // shown here takes _syncRoot.
                    lock (_syncRoot)
                        DeleteOldMeasuremenetsFromQueue(MAX_MEASUREMENT_AGE_MINUTES);
                }
                catch (Exception e) { Log.Fatal("An exception has occured in the deletion thread! Message: " + e.Message); }
                // The sleep follows a failed purge too, so the next attempt waits its turn.
                Thread.Sleep(SLEEP_MILLISECONDS_BEFORE_NEXT_DELETE_REQUEST);
            }
        }
	}



    // MODEL for deleting old results
    public class DeleteOldMeasurementsRequest
    {
        /// <summary>
        /// Wire model for purging old queued measurements. Public fields are the XML elements.
        /// </summary>
        public string authorizationString; // authorization key for manager credentials.
		public int maxAgeInMinutes; // Max age to which result has to be deleted.
        public string iDroneName;
        
        // XML constructor
		public DeleteOldMeasurementsRequest() { }

        // constructor based on components of the request
		public DeleteOldMeasurementsRequest(string authorizationString, int maxAgeInMinutes)
		{
			if (string.IsNullOrEmpty(authorizationString))
			{
				// The two-argument form requires a token but sends an empty drone name.
				throw new ArgumentNullException();
			}
			this.authorizationString = authorizationString;
            this.maxAgeInMinutes = maxAgeInMinutes;

            this.iDroneName = "";
        }

        // constructor based on components of the request
        public DeleteOldMeasurementsRequest(string authorizationString, int maxAgeInMinutes, string iDroneName)
        {
            // This overload checks only iDroneName; the token may be empty.
            if (string.IsNullOrEmpty(iDroneName))
                throw new ArgumentNullException();
            
            this.authorizationString = authorizationString;
            this.maxAgeInMinutes = maxAgeInMinutes;
            this.iDroneName = iDroneName;
        }

        // constructor based on received serialized request
		public DeleteOldMeasurementsRequest(string serializedDeleteOldMeasurementsRequest)
		{
			System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(DeleteOldMeasurementsRequest));

			DeleteOldMeasurementsRequest x;
			// Throws InvalidOperationException on malformed XML.
			x = (DeleteOldMeasurementsRequest) r.Deserialize(new System.IO.StringReader(serializedDeleteOldMeasurementsRequest));

            this.authorizationString = x.authorizationString;
            this.maxAgeInMinutes = x.maxAgeInMinutes;
            this.iDroneName = x.iDroneName;
		}

        // returns current object as serialized version
        public string Serialize()
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(DeleteOldMeasurementsRequest));
            System.IO.StringWriter writer = new System.IO.StringWriter();
            r.Serialize(writer, this);

            return writer.ToString();
        }
    }

	/// <summary>
	/// Reply to the purge request, with the server's status code and the count of deleted
	/// measurements.
	/// </summary>
	public class DeleteOldMeasurementsResponse
	{
        public int processingSuccess; // status code (0-successfull) - each code has different meaning
		public string debugInfo; // for debugging only. has to be a string because it may contain a message with 'not successful' information that has to be displayed by the client.
		public int numberOfDeletedMeasurements;
        
        // XML constructor
		public DeleteOldMeasurementsResponse() { }

        // constructor based on components of the response
		public DeleteOldMeasurementsResponse(int processingSuccess, string debugInfo, int numberOfDeletedMeasurements)
		{
            this.processingSuccess = processingSuccess;
            this.debugInfo = debugInfo;
			this.numberOfDeletedMeasurements = numberOfDeletedMeasurements;
		}

        // constructor based on received serialized response
        public DeleteOldMeasurementsResponse(string serializedDeleteOldMeasurementsResponse)
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(DeleteOldMeasurementsResponse));

            DeleteOldMeasurementsResponse x;
            x = (DeleteOldMeasurementsResponse)r.Deserialize(new System.IO.StringReader(serializedDeleteOldMeasurementsResponse));

            this.processingSuccess = x.processingSuccess;
            this.debugInfo = x.debugInfo;
            this.numberOfDeletedMeasurements = x.numberOfDeletedMeasurements;
        }

        // returns current object as serialized version
        public string Serialize()
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(DeleteOldMeasurementsResponse));
            System.IO.StringWriter writer = new System.IO.StringWriter();
            r.Serialize(writer, this);

            return writer.ToString();
        }
    }



    // MODEL for getting new license key
    public class GetNewLicenseKeyRequest
    {
        /// <summary>
        /// Wire model asking for a new license key.
        /// </summary>
        public string droneAuthenticationString;

        // XML constructor
        public GetNewLicenseKeyRequest() { }

        // constructor based on components of the request
        public GetNewLicenseKeyRequest(string droneAuthenticationString, string dummy)
        {
            if (string.IsNullOrEmpty(droneAuthenticationString))
            {
                throw new ArgumentException();
            }
            this.droneAuthenticationString = droneAuthenticationString;
        }

        // constructor based on received serialized request
        public GetNewLicenseKeyRequest(string serializedGetNewLicenseKeyRequest)
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(GetNewLicenseKeyRequest));

            GetNewLicenseKeyRequest x;
            x = (GetNewLicenseKeyRequest)r.Deserialize(new System.IO.StringReader(serializedGetNewLicenseKeyRequest));

            this.droneAuthenticationString = x.droneAuthenticationString;
        }

        // returns current object as serialized version
        public string Serialize()
        {
            // check mandatory fields
            if (string.IsNullOrEmpty(droneAuthenticationString))
            {
                // Serialization is refused without the drone token, even on objects built by the
                // XML constructor.
                throw new MissingFieldException();
            }
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(GetNewLicenseKeyRequest));
            System.IO.StringWriter writer = new System.IO.StringWriter();
            r.Serialize(writer, this);

            return writer.ToString();
        }
    }

    public class GetNewLicenseKeyResponse
    {
        public int processingSuccess; // status code (0-successfull) - each code has different meaning
        public string newLicenseKey;
        public string debugInfo; // for debugging only. has to be a string because it may contain a message with 'not successful' information that has to be displayed by the client.

        // XML constructor
        public GetNewLicenseKeyResponse() { }

        // constructor based on components of the response
        public GetNewLicenseKeyResponse(int processingSuccess, string newLicenseKey, string debugInfo)
        {
            this.processingSuccess = processingSuccess;
            this.newLicenseKey = newLicenseKey;
            this.debugInfo = debugInfo;
        }


        // constructor based on received serialized response
        public GetNewLicenseKeyResponse(string serializedGetNewLicenseKeyResponse)
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(GetNewLicenseKeyResponse));

            GetNewLicenseKeyResponse x;
            x = (GetNewLicenseKeyResponse)r.Deserialize(new System.IO.StringReader(serializedGetNewLicenseKeyResponse));

            this.processingSuccess = x.processingSuccess;
            this.newLicenseKey = x.newLicenseKey;
            this.debugInfo = x.debugInfo;
        }

        // returns current object as serialized version
        public string Serialize()
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(GetNewLicenseKeyResponse));
            System.IO.StringWriter writer = new System.IO.StringWriter();
            r.Serialize(writer, this);

            return writer.ToString();
        }
    }


    // MODEL for announcing iDrone image update to the central server
    public class ServerAnnounceImageUpdateCaller
    {
        /// <summary>
        /// Calls the server to announce an image update for one drone, identified by its token.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(ServerAnnounceImageUpdateCaller));

        private string droneAuthenticationString;
        private static readonly string MainServerAuthenticationToken = ConfigurationManager.AppSettings["AuthenticationToken"];

        public ServerAnnounceImageUpdateCaller(string _droneAuthenticationString) { droneAuthenticationString = _droneAuthenticationString; }

        // Used to announce iDrone about new update binary for it, so it will try to update immediately.
        public bool CallServerAnnounceImageUpdate()
        {
            string debugMessage = null; // for debugging only.
            
            SendImageUpdateRequest request = new SendImageUpdateRequest(MainServerAuthenticationToken, droneAuthenticationString);
            SendImageUpdateResponse response = new SendImageUpdateResponse();

            try
            {
                Communication managementService = new Communication();
                response = new SendImageUpdateResponse(managementService.ServerAnnounceImageUpdate(request.Serialize()));
                debugMessage = response.debugMessage;
            }
            catch (Exception exc)
            {
                Log.Info("Error in ServerAnnounceImageUpdateCaller(). Exception: " + exc.ToString() + ", debugMessage: " + debugMessage);
                return false;
            }

            // processingSuccess 0 means success. The error path logs only debugMessage, not the
            // code.
            if (response.processingSuccess == 0)
            {
                return true;
            }
            else
            {
                Log.Info("Error in ServerAnnounceImageUpdateCaller(). debugMessage: " + debugMessage);
                return false;
            }


        }

    }


    // MODEL for deleting measuement from the DB
    public class DeleteMeasurementRequest
    {
        /// <summary>
        /// Wire model for deleting one measurement by UniqueId.
        /// </summary>
        public string authorizationString; // authorization key for manager credentials.
        public string measurementUniqueId; // UniqueId of measurement that will be deleted

        // XML constructor
        public DeleteMeasurementRequest() { }

        // constructor based on components of the request
        public DeleteMeasurementRequest(string authorizationString, string measurementUniqueId)
        {
            if (string.IsNullOrEmpty(authorizationString) || string.IsNullOrEmpty(measurementUniqueId))
            {
                throw new ArgumentException();
            }
            this.authorizationString = authorizationString;
            this.measurementUniqueId = measurementUniqueId;
        }

        // constructor based on received serialized request
        public DeleteMeasurementRequest(string serializedDeleteMeasurementRequest)
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(DeleteMeasurementRequest));

            DeleteMeasurementRequest x;
            x = (DeleteMeasurementRequest)r.Deserialize(new System.IO.StringReader(serializedDeleteMeasurementRequest));

            this.authorizationString = x.authorizationString;
            this.measurementUniqueId = x.measurementUniqueId;
        }

        // returns current object as serialized version
        public string Serialize()
        {
            // check mandatory fields
            if (string.IsNullOrEmpty(authorizationString) || string.IsNullOrEmpty(measurementUniqueId))
            {
                // Both fields are checked again here because the parameterless and deserializing
                // constructors skip validation.
                throw new MissingFieldException();
            }
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(DeleteMeasurementRequest));
            System.IO.StringWriter writer = new System.IO.StringWriter();
            r.Serialize(writer, this);

            return writer.ToString();
        }
    }


    public class DeleteMeasurementResponse
    {
        public int processingSuccess; // status code (0-successfull) - each code has different meaning
        public string debugInfo; // for debugging only. has to be a string because it may contain a message with 'not successful' information that has to be displayed by the client.
        
        // XML constructor
        public DeleteMeasurementResponse() { }

        // constructor based on components of the response
        public DeleteMeasurementResponse(int processingSuccess, string debugInfo)
        {
            this.processingSuccess = processingSuccess;
            this.debugInfo = debugInfo;
        }


        // constructor based on received serialized response
        public DeleteMeasurementResponse(string serializedDeleteMeasurementResponse)
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(DeleteMeasurementResponse));

            DeleteMeasurementResponse x;
            x = (DeleteMeasurementResponse)r.Deserialize(new System.IO.StringReader(serializedDeleteMeasurementResponse));

            this.processingSuccess = x.processingSuccess;
            this.debugInfo = x.debugInfo;
        }

        // returns current object as serialized version
        public string Serialize()
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(DeleteMeasurementResponse));
            System.IO.StringWriter writer = new System.IO.StringWriter();
            r.Serialize(writer, this);

            return writer.ToString();
        }
    }



    // MODEL for registration of iDrone
    public class DroneRegistrationRequest
    {
        /// <summary>
        /// Wire model for registering a drone. Serialize does not check its fields.
        /// </summary>
        public string droneAuthenticationToken; // authentication key for the service authorization
        public string droneName;

        // XML constructor
        public DroneRegistrationRequest() { }

        // constructor based on components of the request
        public DroneRegistrationRequest(string droneAuthenticationToken, string droneName)
        {
            if (string.IsNullOrEmpty(droneAuthenticationToken) || string.IsNullOrEmpty(droneName))
            {
                throw new ArgumentException();
            }
            this.droneAuthenticationToken = droneAuthenticationToken;
            this.droneName = droneName;
        }


        // constructor based on received serialized request
        public DroneRegistrationRequest(string serializedObject)
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(DroneRegistrationRequest));

            DroneRegistrationRequest x;
            x = (DroneRegistrationRequest)r.Deserialize(new System.IO.StringReader(serializedObject));

            this.droneAuthenticationToken = x.droneAuthenticationToken;
            this.droneName = x.droneName;
        }


        // returns current object as serialized version
        public string Serialize()
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(DroneRegistrationRequest));
            System.IO.StringWriter writer = new System.IO.StringWriter();
            r.Serialize(writer, this);
            return writer.ToString();
        }
    }


    public class DroneRegistrationResponse
    {
        /// <summary>
        /// Unlike the other responses, success here is a bool. processingSuccess reports whether
        /// the call was handled, and registrationSuccess reports the outcome.
        /// </summary>
        public bool processingSuccess; // status code (true-successfull, false-unsuccessfull)
        public bool registrationSuccess; // information if registration was successful
        public string debugInformation; // for debugging only. has to be a string because it may contain a message with 'not successful' information that has to be displayed by the client.
        
        // XML constructor
        public DroneRegistrationResponse() { }

        // constructor based on components of the response
        public DroneRegistrationResponse(bool processingSuccess, bool registrationSuccess, string debugInformation)
        {
            this.processingSuccess = processingSuccess;
            this.registrationSuccess = registrationSuccess;
            this.debugInformation = debugInformation;
        }


        // constructor based on received serialized response
        public DroneRegistrationResponse(string serializedResponse)
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(DroneRegistrationResponse));

            DroneRegistrationResponse x;
            x = (DroneRegistrationResponse)r.Deserialize(new System.IO.StringReader(serializedResponse));

            this.processingSuccess = x.processingSuccess;
            this.registrationSuccess = x.registrationSuccess;
            this.debugInformation = x.debugInformation;
        }


        // returns current object as serialized version
        public string Serialize()
        {
            System.Xml.Serialization.XmlSerializer r = new System.Xml.Serialization.XmlSerializer(typeof(DroneRegistrationResponse));
            System.IO.StringWriter writer = new System.IO.StringWriter();
            r.Serialize(writer, this);

            return writer.ToString();
        }
    }
}
