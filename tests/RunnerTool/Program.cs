// Writes the arguments it was started with to the file the runner tests name.
System.IO.File.WriteAllText(System.Environment.GetEnvironmentVariable("CYNONOR_TEST_TOOL_OUT")!, string.Join(' ', args));
