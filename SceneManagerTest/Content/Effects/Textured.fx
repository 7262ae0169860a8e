// Placeholder for the Textured effect: the XNA stand-in does not compile shaders.
