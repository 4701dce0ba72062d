// Starts the game in the example room and plays it on commands typed one a line:
// look NAME, look X Y Z, tap, wait SECONDS.
Game game = Room.Build(1);
string line;

while ((line = System.Console.ReadLine()) != null)
{
    game.Run(line);
}
