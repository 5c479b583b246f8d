/*
 * Wraps one Amazon SQS queue. Create builds the client and finds the queue URL, first by listing
 * existing queues and otherwise by creating the queue. Post, Receive, Delete and Reject then all
 * send to that URL through the same client. Create must run first, because _service and Url are
 * set only there. SQS service errors are turned into false or null, or ignored, instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;

using Amazon;
using Amazon.SQS;
using Amazon.SQS.Model;

namespace dornevan.common
{
    public class SQSQueue
    {
        private AmazonSQS _service;
        private string _url;

        public string Url
        {
            get { return _url; }
            private set { _url = value; }
        }

        /// <summary>
        /// Returns true once a URL is known and false when neither lookup nor creation gives one.
        /// Any exception, including one from building the client, also gives false instead of
        /// propagating.
        /// </summary>
        public bool Create(string keyId, string accessKey, string name)
        {
            try
            {
                _service = new AmazonSQSClient(keyId, accessKey);
                // The existing queue is looked up first, so a second Create with the same name
                // reuses it and does not depend on CreateQueue.
                Url = this.OpenQueue(name);
                if (Url == null)
                {
                    Url = this.CreateQueue(name);
                    if (Url == null) return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false only for an AmazonSQSException. The response is not inspected, so true
        /// means only that the call returned without that exception.
        /// </summary>
        public bool Post(string message)
        {
            try
            {
                SendMessageRequest request = new SendMessageRequest();
                request.QueueUrl = this.Url;
                request.MessageBody = message;
                SendMessageResponse response = _service.SendMessage(request);
                return true;
            }
            catch (AmazonSQSException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null both when the queue has no message and on an SQS error, so callers cannot
        /// tell the two apart.
        /// </summary>
        public Message Receive()
        {
            try
            {
                ReceiveMessageRequest request = new ReceiveMessageRequest();
                request.QueueUrl = this.Url;
                // Asks for at most one message, so each call hands back a single message or null.
                request.MaxNumberOfMessages = 1;
                ReceiveMessageResponse response = _service.ReceiveMessage(request);
                if (response.IsSetReceiveMessageResult())
                {
                    ReceiveMessageResult result = response.ReceiveMessageResult;
                    List<Message> resultList = result.Message;
                    if (resultList.Count > 0)
                    {
                        return resultList[0];
                    }
                }
            }
            catch (AmazonSQSException)
            {
            }
            return null;
        }

        /// <summary>
        /// Uses the receipt handle of a message returned by Receive. SQS errors are swallowed, so a
        /// failed delete leaves the message in the queue to become visible again after its
        /// visibility timeout.
        /// </summary>
        public void Delete(Message msg)
        {
            try
            {
                DeleteMessageRequest request = new DeleteMessageRequest();
                request.QueueUrl = this.Url;
                request.ReceiptHandle = msg.ReceiptHandle;
                DeleteMessageResponse response = _service.DeleteMessage(request);
                
            }
            catch (AmazonSQSException)
            {
            }
        }

        public void Reject(Message msg)
        {
            try
            {
                ChangeMessageVisibilityRequest request = new ChangeMessageVisibilityRequest();
                request.QueueUrl = this.Url;
                request.ReceiptHandle = msg.ReceiptHandle;
                // A timeout of zero makes the message visible again at once, so the next Receive
                // from any consumer can get it.
                request.VisibilityTimeout = 0;
                ChangeMessageVisibilityResponse response = _service.ChangeMessageVisibility(request);
            }
            catch (AmazonSQSException)
            {
            }
        }

        private string OpenQueue(string name)
        {
            try 
            {
                ListQueuesRequest request = new ListQueuesRequest();
                // Matching is by name prefix, and the first URL listed is taken. Any queue whose
                // name starts with name can therefore be returned, not only an exact match.
                request.QueueNamePrefix = name;
                ListQueuesResponse response = _service.ListQueues(request);
                if (response.IsSetListQueuesResult())
                {
                    ListQueuesResult result = response.ListQueuesResult;
                    List<string> queues = result.QueueUrl;
                    if (queues.Count > 0) return queues[0];
                }
            }
            catch (AmazonSQSException)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns the new queue's URL, or null if the response carries none or SQS raises an
        /// error.
        /// </summary>
        private string CreateQueue(string name) 
        {
            try
            {
                CreateQueueRequest request = new CreateQueueRequest();
                request.QueueName = name;
                CreateQueueResponse response = _service.CreateQueue(request);
                if (response.IsSetCreateQueueResult())
                {
                    CreateQueueResult result = response.CreateQueueResult;
                    if (result.IsSetQueueUrl()) return result.QueueUrl;
                }
            }
            catch (AmazonSQSException)
            {
            }
            return null;
        }
    }
}
