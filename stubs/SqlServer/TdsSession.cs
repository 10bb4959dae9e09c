// Stand-in for SQL Server (see Program.cs): one client connection, TDS 7.4 as Microsoft.Data.SqlClient speaks it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace SqlServerStandIn;

/// <summary>
/// Serves one client connection. It answers the first PRELOGIN message with a fixed version and an
/// encryption choice, then runs the TLS handshake inside PRELOGIN packets through
/// TdsHandshakeStream. After the handshake it switches that stream to pass-through, so the rest of
/// the connection is plain TLS. Following a LOGIN7, it loops: it reads one request message and
/// writes exactly one reply message. SQL batches and sp_executesql go to the SqliteSession opened
/// at login, and a failing request becomes an error token while the connection stays open.
/// </summary>
internal sealed class TdsSession : IDisposable
{
    private const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;
    private const int PacketSize = 4096;

    private readonly Stream _network;
    private readonly SqliteStorage _storage;
    private readonly X509Certificate2 _certificate;
    private Stream _stream;
    private SqliteSession _db;
    private byte _packetId;

    public TdsSession(Stream network, SqliteStorage storage, X509Certificate2 certificate)
    {
        _network = network;
        _storage = storage;
        _certificate = certificate;
        _stream = network;
    }

    public async Task RunAsync()
    {
        (byte type, _, byte[] payload) = await ReadMessageAsync(_network);
        if (type != PreLogin)
        {
            return;
        }

        byte clientEncryption = PreLoginOption(payload, 0x01) is { Length: > 0 } e ? e[0] : (byte)0;
        // ENCRYPT_ON auf ENCRYPT_ON, sonst ENCRYPT_REQ: die ganze Verbindung läuft über TLS
        await WriteMessageAsync(_network, PreLoginResponse(clientEncryption == 0x01 ? (byte)0x01 : (byte)0x03));

        // TLS-Handshake in PRELOGIN-Paketen, danach TLS direkt auf der Verbindung
        var handshake = new TdsHandshakeStream(_network);
        var ssl = new SslStream(handshake, false);
        await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
        {
            ServerCertificate = _certificate,
            EnabledSslProtocols = SslProtocols.Tls12,
            ClientCertificateRequired = false
        });
        handshake.Encapsulate = false;
        _stream = ssl;

        (type, _, payload) = await ReadMessageAsync(_stream);
        if (type != Login7 || !await LoginAsync(payload))
        {
            return;
        }

        while (true)
        {
            (type, byte status, payload) = await ReadMessageAsync(_stream);
            if ((status & 0x08) != 0)
            {
                _db.Reset(); // sp_reset_connection des Verbindungspools
            }

            var response = new TdsWriter();
            try
            {
                switch (type)
                {
                    case SqlBatch:
                        Execute(response, Encoding.Unicode.GetString(payload, SkipAllHeaders(payload), payload.Length - SkipAllHeaders(payload)), null, false);
                        break;
                    case Rpc:
                        ExecuteRpc(response, payload);
                        break;
                    case TransactionManager:
                        ExecuteTransactionRequest(response, payload);
                        break;
                    case Attention:
                        response.Done(0x20, 0);
                        break;
                    default:
                        response.Error(50000, $"TDS message type 0x{type:X2} is not supported by the stand-in.");
                        response.Done(0x02, 0);
                        break;
                }
            }
            catch (Exception error)
            {
                // z. B. ein Wert, den die Antwort nicht als Typ ihrer Spalte schreiben kann: die Anfrage scheitert, die Verbindung bleibt
                Console.WriteLine($"error: {error}");
                response = new TdsWriter();
                response.Error(50000, $"The SQL Server stand-in cannot answer this request: {error.Message}");
                response.Done(0x02, 0);
            }

            await WriteMessageAsync(_stream, response.ToArray());
        }
    }

    private async Task<bool> LoginAsync(byte[] login)
    {
        string Field(int offset) => Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, offset), BitConverter.ToUInt16(login, offset + 2) * 2);

        // The password field of LOGIN7 is never read, so any SQL login with a non-empty name
        // succeeds, unlike SQL Server, which checks the credentials.
        string user = Field(40);
        string database = Field(68);
        var response = new TdsWriter();
        if (user.Length == 0)
        {
            response.Error(18456, "Login failed: the stand-in accepts SQL logins only.", 14);
            response.Done(0x02, 0);
            await WriteMessageAsync(_stream, response.ToArray());
            return false;
        }

        _db = _storage.Open(string.IsNullOrEmpty(database) ? "master" : database);
        response.EnvChange(1, _db.Database, "master");
        response.CollationChange();
        response.EnvChange(2, "us_english", "");
        response.LoginAck();
        if ((login[27] & 0x10) != 0)
        {
            response.FeatureExtAck();
        }

        // The packet size is fixed at 4096 and the size the client asks for in LOGIN7 is ignored,
        // whereas SQL Server confirms the negotiated size in this change.
        response.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
        response.Done(0, 0);
        await WriteMessageAsync(_stream, response.ToArray());
        return true;
    }

    private void ExecuteRpc(TdsWriter response, byte[] payload)
    {
        var reader = new TdsReader(payload, SkipAllHeaders(payload));
        while (!reader.End)
        {
            ushort nameLength = reader.UInt16();
            string procedure = nameLength == 0xFFFF ? (reader.UInt16() == 10 ? "sp_executesql" : "procedure id") : reader.Unicode(nameLength);
            reader.UInt16(); // option flags

            var parameters = new List<SqlParameterValue>();
            while (!reader.End && reader.Peek() != 0x80 && reader.Peek() != 0xFF && reader.Peek() != 0xFE)
            {
                parameters.Add(reader.Parameter());
            }

            if (!reader.End)
            {
                reader.Byte(); // Batch-Trenner
            }

            if (procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && parameters.Count > 0)
            {
                // @stmt, @params (Deklaration, die Typen stehen an den Parametern), dann die Parameter selbst
                Execute(response, (string)parameters[0].Value, parameters.GetRange(Math.Min(2, parameters.Count), Math.Max(0, parameters.Count - 2)), true);
            }
            else
            {
                // Only sp_executesql is run; any other procedure, named or given by an id other
                // than 10, gets error 2812 here, while SQL Server would execute an existing
                // procedure.
                response.Error(2812, $"Could not find stored procedure '{procedure}'.");
                response.Done(0x02, 0);
                continue;
            }

            response.ReturnStatus(0);
            response.DoneProc(reader.End ? (ushort)0 : (ushort)0x01);
        }
    }

    private void Execute(TdsWriter response, string sql, List<SqlParameterValue> parameters, bool inProcedure)
    {
        List<StatementResult> results = _db.ExecuteBatch(sql, parameters ?? []);
        for (int i = 0; i < results.Count; i++)
        {
            StatementResult result = results[i];
            bool last = i == results.Count - 1 && !inProcedure;
            ushort more = last ? (ushort)0 : (ushort)0x01;
            if (result.Error != null)
            {
                response.Error(result.ErrorNumber, result.Error);
                response.Done((ushort)(more | 0x02), 0, inProcedure);
                continue;
            }

            if (result.Columns != null)
            {
                response.ColumnMetadata(result.Columns);
                foreach (object[] row in result.Rows)
                {
                    response.Row(result.Columns, row);
                }

                response.Done((ushort)(more | 0x10), (ulong)result.Rows.Count, inProcedure);
            }
            else
            {
                response.Done((ushort)(more | (result.RowsAffected >= 0 ? 0x10 : 0)), (ulong)Math.Max(0, result.RowsAffected), inProcedure);
            }
        }

        if (results.Count == 0)
        {
            response.Done(0, 0, inProcedure);
        }
    }

    private void ExecuteTransactionRequest(TdsWriter response, byte[] payload)
    {
        var reader = new TdsReader(payload, SkipAllHeaders(payload));
        ushort request = reader.UInt16();
        try
        {
            switch (request)
            {
                case 5: // TM_BEGIN_XACT
                    response.TransactionChange(8, _db.BeginTransaction(), 0);
                    break;
                case 7: // TM_COMMIT_XACT
                    response.TransactionChange(9, 0, _db.CommitTransaction());
                    break;
                case 8: // TM_ROLLBACK_XACT
                    response.TransactionChange(10, 0, _db.RollbackTransaction());
                    break;
                // Only begin, commit and rollback are handled; other transaction manager requests,
                // such as save points, which SQL Server supports, get an error here.
                default:
                    response.Error(50000, $"Transaction request {request} is not supported by the stand-in.");
                    response.Done(0x02, 0);
                    return;
            }

            response.Done(0, 0);
        }
        catch (Exception e)
        {
            response.Error(3902, e.Message);
            response.Done(0x02, 0);
        }
    }

    private static int SkipAllHeaders(byte[] payload) => payload.Length >= 4 ? BitConverter.ToInt32(payload, 0) : 0;

    private static byte[] PreLoginOption(byte[] payload, byte token)
    {
        for (int i = 0; i < payload.Length && payload[i] != 0xFF; i += 5)
        {
            if (payload[i] == token)
            {
                int offset = payload[i + 1] << 8 | payload[i + 2];
                int length = payload[i + 3] << 8 | payload[i + 4];
                return payload.AsSpan(offset, length).ToArray();
            }
        }

        return null;
    }

    private static byte[] PreLoginResponse(byte encryption)
    {
        // VERSION (16.0.1000.0, Subbuild 0), ENCRYPTION, INSTOPT, THREADID (leer), MARS (aus)
        var options = new List<(byte Token, byte[] Data)>
        {
            (0x00, [16, 0, 0x03, 0xE8, 0, 0]),
            (0x01, [encryption]),
            (0x02, [0]),
            (0x03, []),
            (0x04, [0])
        };
        var result = new List<byte>();
        int offset = options.Count * 5 + 1;
        foreach ((byte token, byte[] data) in options)
        {
            result.AddRange([token, (byte)(offset >> 8), (byte)offset, (byte)(data.Length >> 8), (byte)data.Length]);
            offset += data.Length;
        }

        result.Add(0xFF);
        foreach ((_, byte[] data) in options)
        {
            result.AddRange(data);
        }

        return result.ToArray();
    }

    internal static async Task<(byte Type, byte Status, byte[] Payload)> ReadMessageAsync(Stream stream)
    {
        var payload = new MemoryStream();
        var header = new byte[8];
        byte type = 0, firstStatus = 0;
        bool first = true;
        while (true)
        {
            await stream.ReadExactlyAsync(header);
            int length = header[2] << 8 | header[3];
            var data = new byte[length - 8];
            await stream.ReadExactlyAsync(data);
            payload.Write(data);
            if (first)
            {
                type = header[0];
                firstStatus = header[1];
                first = false;
            }

            if ((header[1] & 0x01) != 0)
            {
                return (type, firstStatus, payload.ToArray());
            }
        }
    }

    private async Task WriteMessageAsync(Stream stream, byte[] payload)
    {
        int offset = 0;
        do
        {
            int length = Math.Min(PacketSize - 8, payload.Length - offset);
            bool last = offset + length == payload.Length;
            var packet = new byte[length + 8];
            packet[0] = Reply;
            packet[1] = last ? (byte)0x01 : (byte)0x00;
            packet[2] = (byte)(packet.Length >> 8);
            packet[3] = (byte)packet.Length;
            packet[6] = ++_packetId;
            Array.Copy(payload, offset, packet, 8, length);
            await stream.WriteAsync(packet);
            offset += length;
        }
        while (offset < payload.Length);

        await stream.FlushAsync();
    }

    public void Dispose()
    {
        _db?.Dispose();
        if (!ReferenceEquals(_stream, _network))
        {
            _stream.Dispose();
        }
    }

    /// <summary>Trägt den TLS-Handshake in TDS-Paketen (Typ PRELOGIN); danach reicht er die Bytes unverändert durch.</summary>
    private sealed class TdsHandshakeStream(Stream inner) : Stream
    {
        private byte[] _buffer = [];
        private int _position;

        public bool Encapsulate { get; set; } = true;

        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, System.Threading.CancellationToken cancellationToken = default)
        {
            if (!Encapsulate)
            {
                return await inner.ReadAsync(buffer, cancellationToken);
            }

            if (_position == _buffer.Length)
            {
                var header = new byte[8];
                await inner.ReadExactlyAsync(header, cancellationToken);
                _buffer = new byte[(header[2] << 8 | header[3]) - 8];
                await inner.ReadExactlyAsync(_buffer, cancellationToken);
                _position = 0;
            }

            int count = Math.Min(buffer.Length, _buffer.Length - _position);
            _buffer.AsMemory(_position, count).CopyTo(buffer);
            _position += count;
            return count;
        }

        public override async ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, System.Threading.CancellationToken cancellationToken = default)
        {
            if (!Encapsulate)
            {
                await inner.WriteAsync(buffer, cancellationToken);
                return;
            }

            var packet = new byte[buffer.Length + 8];
            packet[0] = PreLogin;
            packet[1] = 0x01;
            packet[2] = (byte)(packet.Length >> 8);
            packet[3] = (byte)packet.Length;
            buffer.CopyTo(packet.AsMemory(8));
            await inner.WriteAsync(packet, cancellationToken);
        }

        public override int Read(byte[] buffer, int offset, int count) => ReadAsync(buffer.AsMemory(offset, count)).AsTask().GetAwaiter().GetResult();

        public override void Write(byte[] buffer, int offset, int count) => WriteAsync(buffer.AsMemory(offset, count)).AsTask().GetAwaiter().GetResult();

        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken) => ReadAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();

        public override Task WriteAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken) => WriteAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();

        public override void Flush() => inner.Flush();

        public override Task FlushAsync(System.Threading.CancellationToken cancellationToken) => inner.FlushAsync(cancellationToken);

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
