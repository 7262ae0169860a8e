/*
 * A console demonstration of the Firefly libraries. Main reads the first argument and runs one of
 * four routines, returning 0, or prints usage and returns 1 when the argument is missing or
 * unknown. Extensions prints results of the byte-order, address, hex, string and vector extension
 * methods. Crash installs the crash handler and throws from a form's Paint event. Networking sends
 * two datagrams to its own port and round-trips four values through the byte array serializer, and
 * Threading runs tasks, a future and a parallel loop on the task manager before stopping it.
 */
using System;
using System.Net;
using System.Windows.Forms;
using Firefly.CrashReporting;
using Firefly.ExtensionMethods;
using Firefly.Networking.Serialization;
using Firefly.Threading;
using Microsoft.Xna.Framework;

namespace Firefly.Examples
{
    /// <summary>
    /// One routine per library; the first argument picks it.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // A missing first argument becomes the empty string, which no case matches, so it
            // falls to the usage message.
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "extensions": Extensions(); return 0;
                case "crash": Crash(); return 0;
                case "networking": Networking(); return 0;
                case "threading": Threading(); return 0;
                default:
                    Console.WriteLine("usage: Examples.exe extensions|crash|networking|threading");
                    return 1;
            }
        }

        static void Extensions()
        {
            // The X8 format pads the result to eight hex digits, so leading zero bytes still show.
            Console.WriteLine("0x01020304.ConvertEndian() = 0x{0:X8}", 0x01020304.ConvertEndian());
            Console.WriteLine("1.5f.ConvertEndian() bits = {0}", BitConverter.ToString(BitConverter.GetBytes(1.5f.ConvertEndian())));

            IPAddress address = IPAddress.Parse("10.0.0.42");
            byte[] network = address.ToNetworkOrderByteArray();
            // The address goes to network-order bytes and back, so the printed address should
            // match the parsed one.
            Console.WriteLine("{0} in network order = {1}, back = {2}", address, BitConverter.ToString(network), network.NetworkOrderToIpAddress());

            Console.WriteLine("\"0aFF\".ToHexByteArray() = {0}", BitConverter.ToString("0aFF".ToHexByteArray()));
            byte[] text = "Firefly".SerializeBigEndian();
            Console.WriteLine("\"Firefly\" as UTF-16 big-endian = {0}, back = {1}", BitConverter.ToString(text), text.BigEndianByteBlockToLittleEndianString());

            Vector3 parsed = Vector3.Zero.Parse("1,2,3");
            Console.WriteLine("Parse(\"1,2,3\") = {0}, Inverse = {1}", parsed, parsed.Inverse());
            Console.WriteLine("Direction (0,0,0) -> (3,0,4) = {0}", Vector3.Zero.GetDirection(new Vector3(3, 0, 4)));
            Console.WriteLine("Yaw of half pi as a quaternion's X,Y,Z = {0}", new Vector3(MathHelper.PiOver2, 0, 0).ToRotation().ToVector3());
        }
    
        static void Crash()
        {
            // The handler is started before Application.Run, so it is already in place when the
            // first Paint throws.
            CrashHandler.Start();
            Form window = new Form { Text = "Crash example" };
            // Thrown in an event on the Windows Forms thread: the handler writes the report and shows the dialog.
            window.Paint += (sender, e) => { throw new InvalidOperationException("Thrown by the crash example"); };
            Application.Run(window);
            Console.WriteLine("Reports are in {0}", System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), Application.ProductName + " CrashReports"));
        }
    
        static void Networking()
        {
            const ushort port = 47011;
            int arrived = 0;
            using (Firefly.Networking.UdpClient client = new Firefly.Networking.UdpClient(port, 8))
            {
                // The loop below reads arrived while this handler raises it, so the increment goes
                // through Interlocked.
                client.DataReceived += (sender, e) =>
                {
                    Console.WriteLine("received {0} bytes: {1}", e.Buffer.Length, BitConverter.ToString(e.Buffer));
                    System.Threading.Interlocked.Increment(ref arrived);
                };
                client.Start();
                IPEndPoint self = new IPEndPoint(IPAddress.Loopback, port);
                client.Send(new byte[] { 1, 2, 3, 4 }, self);
                client.Send(System.Text.Encoding.ASCII.GetBytes("hello"), self);
                // This waits until both datagrams have arrived or the limit is reached: 500 sleeps
                // of 10 ms, which is about five seconds.
                for (int wait = 0; arrived < 2 && wait < 500; wait++)
                    System.Threading.Thread.Sleep(10);
                // The client is stopped before the buffer counts are printed, so they show its
                // state after the run.
                client.Stop();
                Console.WriteLine("buffers available {0}, used {1}", client.AvailableBufferCount, client.UsedBufferCount);
            }

            ByteArrayBuilder builder = new ByteArrayBuilder();
            builder.Append(42);
            builder.Append("Firefly");
            builder.Append(3.5f);
            builder.Append(true);
            Console.WriteLine("serialized: {0}", builder);

            ByteArrayDeserializer reader = new ByteArrayDeserializer(builder.ToByteArray());
            int number; string text; float single; bool flag;
            // The values are read in the same order and with the same types as they were appended:
            // int, string, float, then bool.
            reader.Deserialize(out number);
            reader.Deserialize(out text);
            reader.Deserialize(out single);
            reader.Deserialize(out flag);
            Console.WriteLine("read back: {0}, {1}, {2}, {3}", number, text, single, flag);
        }
    
        static void Threading()
        {
            // The task manager is set up before any Parallel call and is stopped at the end of the
            // routine.
            TaskManager.Initialize(2);
            Console.WriteLine("main thread {0}", System.Threading.Thread.CurrentThread.ManagedThreadId);

            int[] squares = new int[8];
            Task[] tasks = new Task[4];
            for (int n = 0; n < tasks.Length; n++)
            {
                // The for variable n is a single variable shared by every pass, so each closure
                // captures its own copy in first. For example, the task with n = 2 writes
                // squares[4] = 16 and squares[5] = 25.
                int first = n * 2;
                tasks[n] = Parallel.DoWork(() =>
                {
                    squares[first] = first * first;
                    squares[first + 1] = (first + 1) * (first + 1);
                    Console.WriteLine("task for {0} and {1} ran on thread {2}", first, first + 1, System.Threading.Thread.CurrentThread.ManagedThreadId);
                });
            }
            // Every task is waited on before squares is read, so all eight slots are filled when
            // they are printed.
            foreach (Task task in tasks)
                task.Wait();
            Console.WriteLine("squares: {0}", string.Join(", ", squares));

            Future<long> sum = Parallel.DoWork<long>(() =>
            {
                // The delegate adds 1 through 1000, which gives 1000 × 1001 / 2 = 500500.
                long total = 0;
                for (int i = 1; i <= 1000; i++)
                    total += i;
                return total;
            });
            Console.WriteLine("future: sum of 1..1000 = {0}", sum.Result);

            long[] cubes = new long[10];
            System.Collections.Generic.Dictionary<int, int> perThread = new System.Collections.Generic.Dictionary<int, int>();
            Parallel.For(0, cubes.Length, i =>
            {
                cubes[i] = (long)i * i * i;
                // Iterations share perThread, so each update runs under its lock. On a thread's
                // first iteration, TryGetValue leaves count at 0, so the entry starts at 1.
                lock (perThread)
                {
                    int id = System.Threading.Thread.CurrentThread.ManagedThreadId, count;
                    perThread.TryGetValue(id, out count);
                    perThread[id] = count + 1;
                }
            });
            Console.WriteLine("parallel for cubes: {0}", string.Join(", ", cubes));
            foreach (System.Collections.Generic.KeyValuePair<int, int> entry in perThread)
                Console.WriteLine("  thread {0} ran {1} iterations", entry.Key, entry.Value);

            TaskManager.Stop(true);
            Console.WriteLine("pool stopped");
        }
    }
}
