// Placeholder for the Scattering effect: the XNA stand-in does not compile shaders.
