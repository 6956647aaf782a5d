// The start: loads the plug-in as BepInEx would and prints what it registered, spawns the survivor on a floor,
// then plays the commands read from standard input, one a line.
using System;

Console.WriteLine(Host.Load());
var host = new Host();
Console.WriteLine(host.Status());
string line;
while ((line = Console.ReadLine()) != null)
{
    host.Run(line);
}
