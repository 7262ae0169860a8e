// Placeholder for the BasicWater effect: the XNA stand-in does not compile shaders.
