/*
 * Connects to a server over one TCP socket, runs a fixed command handshake, then feeds the
 * received audio frames to the player through MediaStreamSource. Connect has to succeed before the
 * player opens the source, because OpenMediaAsync publishes the codec data that Connect stored
 * from the header reply. After the handshake, a background thread splits incoming bytes into
 * command frames and data frames. It answers or stops on commands and queues data as AudioSample
 * objects. GetSampleAsync threads take samples from that bounded queue, with the queue and stop
 * flags guarded by a lock on the instance.
 */
using System;
using System.Windows.Media;
using System.IO;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading;

namespace QuaviVio
{
    public class MMSAudioStream : MediaStreamSource 
    {
        /// <summary>
        /// Cap on queued samples. AddSample drops the oldest once 60 are waiting, so a player that
        /// falls behind loses old audio and memory does not grow.
        /// </summary>
        private const int BufferSize = 60;
        /// <summary>
        /// Parse states shared by the three frame readers: read a frame length, check a command id,
        /// read an object length, check an object type.
        /// </summary>
        private const byte GET_CMD_LEN = 0;
        private const byte JUDGE_CMD = 1;
        private const byte GET_DATA_LEN = 2;
        private const byte JUDGE_DATA = 3;
        private Queue<AudioSample> buffer = new Queue<AudioSample>();
        /// <summary>
        /// How long GetSampleThread waits for a queued sample before it ends the stream.
        /// </summary>
        private TimeSpan timeout = TimeSpan.FromSeconds(6);

        private string codecPrivateData;
        
        /// <summary>
        /// Empty attribute set reused for every reported sample.
        /// </summary>
        private Dictionary<MediaSampleAttributeKeys, string> empty = new Dictionary<MediaSampleAttributeKeys, string>();

        /// <summary>
        /// Created in OpenMediaAsync and passed with every sample, so samples can only be reported
        /// after the media has been opened.
        /// </summary>
        private MediaStreamDescription description;
        
        /// <summary>
        /// Time of the first delivered sample, with 0 meaning none seen yet; later sample times are
        /// reported relative to it.
        /// </summary>
        private long startTime = 0;

        /// <summary>
        /// Set by CloseMedia, Disconnect or a failed read or send in GetMediaPackets; it ends the
        /// packet loop and cancels Connect's remaining retries.
        /// </summary>
        private bool isStop = false;

        /// <summary>
        /// Set only by CloseMedia and Disconnect, so GetMediaPackets can tell a requested stop from
        /// a network failure.
        /// </summary>
        private bool isClosed = false;

  
        /// <summary>
        /// One connection, used by Connect's handshake on the calling thread and then by the
        /// GetMediaPackets thread.
        /// </summary>
        private SyncSocket socket = new SyncSocket();
        public event EventHandler<NetTrafficEventArgs> NetTraffic;

 
        /// <summary>
        /// Reports a received byte count (0 for handshake progress) with a status text; does
        /// nothing when no handler is attached.
        /// </summary>
        public void NetTrafficChange(int increace, string status)
        {
            if (NetTraffic != null)
            {
                NetTraffic(this, new NetTrafficEventArgs(increace, status));
            }
        }

        /// <summary>
        /// Declares a single audio stream whose codec private data came from Connect, with duration
        /// 0 and seeking disabled.
        /// </summary>
        protected override void OpenMediaAsync()
        {
            Dictionary<MediaStreamAttributeKeys, string> streamAttributes = new Dictionary<MediaStreamAttributeKeys, string>();
            streamAttributes[MediaStreamAttributeKeys.CodecPrivateData] = codecPrivateData;
            description = new MediaStreamDescription(MediaStreamType.Audio, streamAttributes);

            List<MediaStreamDescription> availableStreams = new List<MediaStreamDescription>();
            availableStreams.Add(description);

            Dictionary<MediaSourceAttributesKeys, string> sourceAttributes = new Dictionary<MediaSourceAttributesKeys, string>();
            sourceAttributes[MediaSourceAttributesKeys.Duration] = "0";
            sourceAttributes[MediaSourceAttributesKeys.CanSeek] = "false";

            ReportOpenMediaCompleted(sourceAttributes, availableStreams);
        }

        /// <summary>
        /// Each request gets its own thread because GetSampleThread can block for up to the
        /// six-second timeout, and this call returns at once.
        /// </summary>
        protected override void GetSampleAsync(MediaStreamType type)
        {
            Thread t = new Thread(new ThreadStart(GetSampleThread));
            t.Start();
        }

        private void GetSampleThread()
        {
            AudioSample sample = null;

            lock (this)
            {
                // Monitor.Wait releases the lock while waiting and returns false on timeout; the
                // second Count check covers a wake with nothing queued.
                if (buffer.Count == 0 && (!Monitor.Wait(this, timeout) || buffer.Count == 0))
                {             
                    // With no data in time, a zero-length sample at time 0 is reported in place of
                    // audio, and the socket is closed.
                    MediaStreamSample endSample = new MediaStreamSample(
                                    description,
                                    new MemoryStream(),
                                    0,
                                    0,
                                    0,
                                    empty
                                    );
                    ReportGetSampleCompleted(endSample);
                    socket.Close();
                    return;
                }

                sample = buffer.Dequeue();
            }
            
            long sampleTime;
		    // Example: a first sample at 5000 is reported at 0 and sets startTime to 5000, and a
		    // later one at 5400 is reported at 400. If the first time is itself 0, startTime stays
		    // 0 and the next sample is handled as the first again.
		    if(startTime == 0){
			    sampleTime = startTime;
			    startTime = sample.getTime();
		    }else{
			    sampleTime = sample.getTime()- startTime;
		    }
            
            // Offset 0 and the full array length pass the whole payload; getMediaData is called
            // twice, so both calls must yield the same array.
            MediaStreamSample mss = new MediaStreamSample(
                description,
                sample.getMediaData(),
                0,
                sample.getMediaData().Length,
                sampleTime,
                empty
                );
  
            ReportGetSampleCompleted(mss);
        }

        private uint getMediaPacketLen(byte[] response)
        {
            if(response.Length < 96)
                return 0;
            return BitConverter.ToUInt32(response, 92);
        }

        /// <summary>
        /// A reply counts as successful only if it has at least 44 bytes and the 32-bit value at
        /// byte 40 is zero.
        /// </summary>
        private bool isResponseOK(byte[] response) {
            if(response == null)
                return false;
            if(response.Length < 44)
                return false;
            if(BitConverter.ToUInt32(response, 40) != 0)
                return false;
            return true;
        }

        /// <summary>
        /// Skips the first 56 bytes, then walks objects that each have an 8-byte head with a 16-bit
        /// length at +6, and concatenates their bodies. Example: for 116 bytes with objects of
        /// length 40 and 20, 60 remain; the first copies 32 bytes and the second 12, for a 44-byte
        /// result.
        /// </summary>
        private byte[] trimToAsfHeaderData(byte[] data)
        {
            int asfHeaderPackageLen = data.Length;
            int offset = 56;
            UInt16 currentObjLen;
            MemoryStream headerData = new MemoryStream();

            if (asfHeaderPackageLen < 56) return null;
            asfHeaderPackageLen -= 56;
            // Fewer than 8 bytes after the skipped part, or an object running past the end, gives
            // null, which Connect treats as a failed attempt.
            if (asfHeaderPackageLen >= 8)
            {
                do
                {
                    UInt32 currentObjID = BitConverter.ToUInt32(data, offset);
                    currentObjLen = BitConverter.ToUInt16(data, offset + 6);
                    asfHeaderPackageLen -= currentObjLen;
                    if (asfHeaderPackageLen < 0) return null;
                    headerData.Write(data, offset + 8, currentObjLen - 8);
                    offset += currentObjLen;
                } while (asfHeaderPackageLen > 0);
            }else return null;
      
            byte[] res = headerData.ToArray();
            headerData.Close();
            return res;
        }

        /// <summary>
        /// Reads one reply whose command id must equal CMDID, then keeps reading the objects that
        /// follow it until one has type byte 0x0C or 0x08. It returns every accumulated byte,
        /// starting at the command frame, or null on a read failure or a wrong id.
        /// </summary>
        public byte[] ReceiveCMDAndData(UInt16 CMDID)
        {
            bool ok = true;

            int timeout = this.socket.getTimeout();
            // The caller's socket timeout is saved here and restored after the loop, whatever the
            // outcome.
            this.socket.setTimeout(2000);

            MemoryStream accumulator = new MemoryStream();
            byte[] recvData = null; 
            int count = 0;
            int threshold = 12;
            int objOffset = 0;
            int dataCount = 0;
            bool quitLoop = false;
            byte parseState = GET_CMD_LEN;
            // threshold is the absolute offset in accumulator that the current parse step needs.
            // Reading continues while fewer bytes have arrived, and the inner loop advances states
            // while enough have.
            while (threshold > count)
            {
                recvData = new byte[20480];
                dataCount = this.socket.Receive(recvData);
                if(  dataCount > 0)
                    this.NetTrafficChange(dataCount, "");
                // A read of zero or fewer bytes ends the loop and discards the partial data.
                if (dataCount <= 0)
                {
                    ok = false;
                    break;
                }
     
                accumulator.Write(recvData, 0, dataCount);
         
                count += dataCount;
                while (count >= threshold)
                {
                    switch (parseState)
                    {
                        case GET_CMD_LEN:
                            // The frame length is the 32-bit value at objOffset+8 plus 16.
                            // Example: a value of 40 at offset 0 means the command ends at byte
                            // 56.
                            threshold = objOffset + (int)BitConverter.ToUInt32(accumulator.ToArray(), objOffset + 8) + 16;
                            parseState = JUDGE_CMD;
                            break;
                        case JUDGE_CMD:
                            UInt16 cmdID = BitConverter.ToUInt16(accumulator.ToArray(), objOffset + 36);
                            if (cmdID != CMDID)
                            {
                                ok = false;
                                quitLoop = true;
                                break;
                            }
                            parseState = GET_DATA_LEN;
                            // The first object starts where the command frame ends; its 8-byte
                            // head is read first.
                            objOffset = threshold;
                            threshold = objOffset + 8;
                            break;
                        case JUDGE_DATA:
                            // Type byte at objOffset+5, read only once the whole object has
                            // arrived; any other type is skipped and the next object's head is
                            // awaited.
                            byte objType = accumulator.ToArray()[objOffset + 5];
                            if (objType != 0x0C && objType != 0x08)
                            {
                                objOffset = threshold;
                                threshold = objOffset + 8;
                                parseState = GET_DATA_LEN;
                            }
                            else
                            {
                                quitLoop = true;
                            }
                            break;
                        case GET_DATA_LEN:
                            UInt16 objLen = BitConverter.ToUInt16(accumulator.ToArray(), objOffset + 6);
                            // The 16-bit length at objOffset+6 covers the object's own 8-byte
                            // head.
                            threshold = objOffset + objLen;
                            parseState = JUDGE_DATA;
                            break;
                    }
                    if (quitLoop)
                    {
                        break;
                    }
                }//end while for threshold  loop
            }//end while for count < threashold loop
          
            this.socket.setTimeout(timeout);
            recvData = accumulator.ToArray();
            accumulator.Close();
            accumulator.Dispose();
            // Callers parse from offset 0 of this buffer, so the command frame comes first.
            if (ok)
                return recvData;
            else
                return null;
        }

        /// <summary>
        /// Reads frames until one carries id CMDID and ends exactly at the last received byte,
        /// skipping any other frames before it. It returns all bytes read, including skipped
        /// frames, or null when a read fails.
        /// </summary>
        public  byte[] ReceiveCMD(UInt16 CMDID)
        {
            bool ok = true;

            int timeout = this.socket.getTimeout();
            this.socket.setTimeout(2000);

            MemoryStream accumulator = new MemoryStream();
            byte[] recvData = null;
            int count = 0;
            int threshold = 12;
            int objOffset = 0;
            int dataCount = 0;
            bool quitLoop = false;
            byte parseState = GET_CMD_LEN;
            while (threshold > count)
            {
                recvData = new byte[10240];
                dataCount = this.socket.Receive(recvData);
                if (dataCount > 0)
                    this.NetTrafficChange(dataCount, "");
                if (dataCount <= 0)
                {
                    ok = false;
                    break;
                }

                accumulator.Write(recvData, 0, dataCount);

                count += dataCount;
                while (count >= threshold)
                {
                    switch (parseState)
                    {
                        case GET_CMD_LEN:
                            threshold = objOffset + (int)BitConverter.ToUInt32(accumulator.ToArray(), objOffset + 8) + 16;
                            parseState = JUDGE_CMD;
                            break;
                        case JUDGE_CMD:
                            UInt16 cmdID = BitConverter.ToUInt16(accumulator.ToArray(), objOffset + 36);
                            // Example: with a 56-byte frame and 70 bytes received, even a matching
                            // id is skipped; the next 12-byte head is then expected at 56.
                            if (cmdID == CMDID && threshold == count)
                            {
                                quitLoop = true;
                            }
                            else
                            {
                                parseState = GET_CMD_LEN;
                                objOffset = threshold;
                                threshold = objOffset + 12;
                            }
                            break;
                    }
                    if (quitLoop)
                    {
                        break;
                    }
                }//end while for threshold  loop

            }//end while for count < threashold loop

            this.socket.setTimeout(timeout);
            recvData = accumulator.ToArray();
            accumulator.Close();
            accumulator.Dispose();
            if (ok)
                return recvData;
            else
                return null;
        }

        /// <summary>
        /// Runs the handshake; each command is sent with sequence number 0 to 6 and must draw the
        /// expected reply. Any failed step closes the socket and retries, up to three attempts one
        /// second apart. It returns true once the packet thread is started, without waiting for
        /// audio.
        /// </summary>
        public bool Connect(string hostName, string mediaName, int port)
        {
      
            int reConnTime = 3;
            
            while(true){
                // The steps are chained with &&, so the first failure skips every later send.
                if(
                    this.socket.EstablishTCPConnection(hostName, port)
                    && 
                    this.socket.Send(new InitCommand(0).toArray())
                    &&
                    this.isResponseOK(this.ReceiveCMD(1))
                ){     
                    this.NetTrafficChange(0, "Init OK.");
                    byte[] response = null;
                    // The replies expected after init are ids 21, 2, 6, 17 (read with its trailing
                    // objects) and 33.
                    if (this.socket.Send(new ReqFunnelInfoCommand(1).toArray()) && this.isResponseOK(ReceiveCMD(21)))
                    {
                        this.NetTrafficChange(0, "Test Bandwith OK.");
                        if (this.socket.Send(new ReqFunnelCommand(2).toArray()) && this.isResponseOK(ReceiveCMD(2)))
                        {
                            this.NetTrafficChange(0, "Request Funnel OK.");
                            if (this.socket.Send(new ReqMediaNameCommand(3, mediaName).toArray()))
                            {
                                response = ReceiveCMD(6);
                                if (this.isResponseOK(response))
                                {
                                    this.NetTrafficChange(0, "Request Media OK.");
                                    if (this.socket.Send(new ReqASFHeaderCommand(4).toArray()))
                                    {
                                        response = ReceiveCMDAndData(17);
                                        if (this.isResponseOK(response))
                                        {
                                            byte[] trimPackage = trimToAsfHeaderData(response);
                                            if(trimPackage != null){
                                                ASFHeader asfHeader = new ASFHeader(trimPackage);
                                                if (asfHeader.getCodecPrivateData() != null)
                                                {
                                                    // Stored for OpenMediaAsync, which reads it when the
                                                    // player opens the source.
                                                    codecPrivateData = asfHeader.getCodecPrivateData();
                                                    this.NetTrafficChange(0, "Request ASF Header OK.");

                                                    if (this.socket.Send(new ReqStreamMBRCommand(5).toArray()) && this.isResponseOK(ReceiveCMD(33)))
                                                    {
                                                        this.NetTrafficChange(0, "Request MBR OK.");
                                                        if (this.socket.Send(new ReqMediaPacketsCommand(6).toArray()))
                                                        {
                                                            // From here on, the socket is read only by
                                                            // GetMediaPackets.
                                                            Thread thread = new Thread(new ThreadStart(GetMediaPackets));
                                                            thread.Start();
                                                            return true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                this.socket.Close();
                reConnTime--;
                lock (this)
                {
                    // A stop requested during the handshake cancels the remaining attempts.
                    if (isStop) reConnTime = 0;
                }
                if (reConnTime > 0)
                {
                    Thread.Sleep(1000);
                }else break;
            }
            
            return false;
        }

        /// <summary>
        /// Tells command frames from data frames by comparing the four bytes at offset+4 to
        /// offset+7 with a fixed pattern. It needs at least offset+8 bytes, which the 12-byte
        /// threshold ensures.
        /// </summary>
        private bool isCMD(byte[] data, int offset) {
            if(data[offset+4] == 0xCE 
                    && data[offset+5] == 0xFA
                    && data[offset+6] == 0x0b
                    && data[offset+7] == 0xb0
                ) return true;
            return false;
        }

        /// <summary>
        /// Runs on its own thread until isStop. Each batch accumulates bytes until the frames
        /// parsed end exactly at the last received byte, then starts a fresh buffer. It queues data
        /// payloads, handles commands, and finally closes the socket, reporting an error unless the
        /// stop was requested.
        /// </summary>
        private void GetMediaPackets() {
            int timeout = this.socket.getTimeout();
            this.socket.setTimeout(6000);
            do{
                MemoryStream accumulator = new MemoryStream();
                byte[] recvData = null;
                int count = 0;
                int threshold = 12;
                int objOffset = 0;
                int dataCount = 0;
                bool quitLoop = false;
                byte parseState = GET_CMD_LEN;
                while (threshold > count)
                {
                    recvData = new byte[20480];
                    dataCount = this.socket.Receive(recvData);
                    if (dataCount > 0)
                        this.NetTrafficChange(dataCount, "Media Streaming...");
                    if (dataCount <= 0)
                    {
                        isStop = true;
                        break;
                    }
                    accumulator.Write(recvData, 0, dataCount);
                    count += dataCount;
                    while (count >= threshold)
                    {
                        switch (parseState)
                        {
                            case GET_CMD_LEN:
                                // A command frame's length is the 32-bit value at +8 plus 16. A
                                // data frame's length is the 16-bit value at +6, which includes
                                // its 8-byte head.
                                if (isCMD(accumulator.ToArray(), objOffset))
                                {
                                    threshold = objOffset + (int)BitConverter.ToUInt32(accumulator.ToArray(), objOffset + 8) + 16;
                                    parseState = JUDGE_CMD;
                                }
                                else
                                {
                                    threshold = objOffset + BitConverter.ToUInt16(accumulator.ToArray(), objOffset + 6);
                                    parseState = JUDGE_DATA;
                                }
                                break;
                            case JUDGE_CMD:
                                UInt16 cmdID = BitConverter.ToUInt16(accumulator.ToArray(), objOffset + 36);
                                // Id 5 is ignored, and id 27 is answered with an echo carrying the
                                // 32-bit value at +20 plus one. Any other id, or a failed send,
                                // stops streaming.
                                switch(cmdID){
                                    case 5:
                                        break;
                                    case 27:
                                        if (!this.socket.Send(new EchoCommand(BitConverter.ToUInt32(accumulator.ToArray(), objOffset + 20) + 1).toArray()))
                                        {
                                            isStop = true;
                                        }
                                         break;
                                    default:
                                        this.isStop = true;
                                        break;
                                }
                                // If more bytes follow, the next frame starts at this one's end;
                                // otherwise the batch is complete.
                                if (count > threshold)
                                {
                                    objOffset = threshold;
                                    threshold = objOffset + 12;
                                    parseState = GET_CMD_LEN;
                                }
                                else
                                {
                                    quitLoop = true;
                                }

                                // Zeroing count and threshold exits both loops so that the
                                // do-while can see isStop.
                                if (this.isStop) {
                                    threshold = 0;
                                    count = 0;
                                    quitLoop = true;
                                }
                                break;
                            case JUDGE_DATA:
                                MemoryStream data = new MemoryStream();
                                // The payload is the data frame minus its 8-byte head.
                                data.Write(accumulator.ToArray(), objOffset + 8, BitConverter.ToUInt16(accumulator.ToArray(), objOffset + 6) - 8);
                                AudioSample sample = new AudioSample(data.ToArray());
                                if (sample.getMediaData() != null)
                                {
                                    // A sample whose media data is null is dropped.
                                    AddSample(sample);
                                }

                                if (count > threshold)
                                {
                                    objOffset = threshold;
                                    threshold = objOffset + 12;
                                    parseState = GET_CMD_LEN;
                                }
                                else
                                {
                                    quitLoop = true;
                                }
                                break;
                        }
                        if (quitLoop)
                        {
                            break;
                        }
                    }//end while for for threshold  loop

                }//end while for for count < threashold loop
                
                accumulator.Close();
                accumulator.Dispose();
            }while(!isStop);
            this.socket.setTimeout(timeout);
            this.socket.Close();
            // ErrorOccurred reports the failure to the player only when neither CloseMedia nor
            // Disconnect ran.
            if (!isClosed) this.ErrorOccurred("network error!");
        }

        /// <summary>
        /// Called on the packet thread. When the queue is full, the oldest sample is dropped before
        /// the new one is added. An argument that is not an AudioSample throws
        /// InvalidCastException.
        /// </summary>
        public void AddSample(object sample)
        {
            lock (this)
            {
                if (buffer.Count == BufferSize)
                {
                    buffer.Dequeue();
                }            
                buffer.Enqueue((AudioSample)sample);
                // Wakes one GetSampleThread blocked in Monitor.Wait.
                Monitor.Pulse(this);
            }   
        }

        /// <summary>
        /// The socket is left open here; GetMediaPackets closes it once it notices isStop at the
        /// end of its current batch.
        /// </summary>
        protected override void CloseMedia()
        {
            lock (this)
            {
                isStop = true;
                isClosed = true;
                buffer.Clear();
            }
        }

        /// <summary>
        /// The stream is declared unseekable, so the requested position is acknowledged without any
        /// repositioning.
        /// </summary>
        protected override void SeekAsync(long seekToTime)
        {
            ReportSeekCompleted(seekToTime);
        }

        protected override void GetDiagnosticAsync(MediaStreamSourceDiagnosticKind diagnosticKind)
        {
            ReportGetDiagnosticCompleted(diagnosticKind, 0);
        }
        protected override void SwitchMediaStreamAsync(MediaStreamDescription mediaStreamDescription)
        {
            ReportSwitchMediaStreamCompleted(mediaStreamDescription);
        }

        public string getCodePrivateData()
        {
            return codecPrivateData;
        }

        /// <summary>
        /// Closes the socket right away, and isClosed keeps the packet thread from reporting the
        /// resulting read failure as an error.
        /// </summary>
        public void Disconnect()
        {
            lock (this)
            {
                isStop = true;                
                isClosed = true;
            }
            socket.Close();
        }
    }
}
