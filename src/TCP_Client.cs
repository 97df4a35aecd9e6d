/*
 * Connects to a TCP server whose IP and PORT come from the JSON file ConnectionData.txt in
 * StreamingAssets, or from inspector values if that file cannot be read. A background thread opens
 * the connection, reads ASCII data in chunks and appends each chunk plus a newline to a buffer
 * under messageLock. Update moves that buffer into a UI Text on the main thread and empties it.
 * SendMessageToServer writes ASCII text over the same stream from the main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TCP_Client : SingletonBase<TCP_Client>
{
    private string message = "";
    /// <summary>
    /// Guards message, which the receive thread writes and Update reads and clears.
    /// </summary>
    private readonly object messageLock = new object();
    public Text tcp_server_message;

    [Header("Events")]
    public UnityEvent OnConnected;

    TcpClient socketConnection;
    Thread clientReceiveThread;

    /// <summary>
    /// Shared between the receive thread and SendMessageToServer; whichever runs first creates it
    /// from socketConnection.
    /// </summary>
    NetworkStream stream = null;

    public ConnectionData connectionData;

    [System.Serializable]
    public class ConnectionData
    {
        public string IP;
        public int PORT;
    }

    private IEnumerator Start()
    {
        WWW data = new WWW(Application.streamingAssetsPath + "/ConnectionData.txt");
        yield return data;

        if (string.IsNullOrEmpty(data.error))
        {
            // The JSON needs fields named IP and PORT to match ConnectionData.
            connectionData = JsonUtility.FromJson<ConnectionData>(data.text);
        }

        ConnectToTcpServer();
    }

    /// <summary> 	
    /// Setup socet connection. 
    /// </summary> 	
    private void ConnectToTcpServer()
    {
        try
        {
            clientReceiveThread = new Thread(new ThreadStart(ListenForData));
            // A background thread does not keep the process alive when the application quits.
            clientReceiveThread.IsBackground = true;
            clientReceiveThread.Start();
            // Fires once the thread starts, before the TcpClient connects. A failed connection
            // is logged on the receive thread, outside this try.
            OnConnected?.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogError("On client connect exception " + e);
        }
    }

    /// <summary> 	
    /// Runs in background clientReceiveThread; Listens for incomming data. 
    /// </summary>     
    private void ListenForData()
    {
        try
        {
            // The connection is opened on this thread, so socketConnection stays null, and sends
            // are dropped, until it succeeds.
            socketConnection = new TcpClient(connectionData.IP, connectionData.PORT);
            Byte[] bytes = new Byte[1024];
            while (true)
            {
                // Get a stream object for reading 				
                if (stream == null)
                {
                    stream = socketConnection.GetStream();
                }

                int length;
                // Read incomming stream into byte arrary. 					
                while ((length = stream.Read(bytes, 0, bytes.Length)) != 0)
                {
                    var incommingData = new byte[length];
                    Array.Copy(bytes, 0, incommingData, 0, length);
                    // Convert byte array to string message. 						
                    string serverMessage = System.Text.Encoding.ASCII.GetString(incommingData);

                    lock (messageLock)
                    {
                        message += serverMessage + "\n";
                    }
                }
                // Read returns 0 once the server has closed the connection.
                break;
            }
        }
        catch (SocketException socketException)
        {
            Debug.Log("Socket exception: " + socketException);
        }
        catch (System.IO.IOException ioException)
        {
            Debug.Log("Socket exception: " + ioException);
        }
    }

    void Update()
    {
        lock (messageLock)
        {
            if (!string.IsNullOrEmpty(message))
            {
                // Replaces the text with everything received since the last frame that had data,
                // not with the full history.
                tcp_server_message.text = message;
                message = string.Empty;
            }
        }
    }

    public void SendMessageToServer(string Message)
    {
        if (string.IsNullOrEmpty(Message))
            return;
        // This is null until the receive thread has created the client; empty messages and early
        // sends return without error.
        if (socketConnection == null)
        {
            return;
        }
        try
        {
            if (socketConnection.Connected)
            {
                if (stream == null)
                {
                    stream = socketConnection.GetStream();
                }

                if (stream.CanWrite)
                {
                    byte[] clientMessageAsByteArray = System.Text.Encoding.ASCII.GetBytes(Message);
                    stream.Write(clientMessageAsByteArray, 0, clientMessageAsByteArray.Length);
                    Debug.Log("Client sent his message - should be received by server");
                }
            }
            else
            {
                Debug.Log("Not Connected");
            }
        }
        catch (SocketException socketException)
        {
            Debug.Log("Socket exception: " + socketException);
        }
        catch (System.IO.IOException ioException)
        {
            Debug.Log("Socket exception: " + ioException);
        }
    }
}
