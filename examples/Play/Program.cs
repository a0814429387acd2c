// The start: plays the game's scenes from commands typed one a line on standard input (see README).
using System;

Play.Do("scene 0");
Console.WriteLine(Play.Status());
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine(Play.Do(line) ? Play.Status() : "not understood: " + line);
}
