// Placeholder for the terrain effect: the XNA stand-in does not compile shaders.
