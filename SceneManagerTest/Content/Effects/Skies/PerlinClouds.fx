// Placeholder for the PerlinClouds effect: the XNA stand-in does not compile shaders.
