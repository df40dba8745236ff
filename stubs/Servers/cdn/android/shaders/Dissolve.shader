// Sample shader for the stand-in CDN: nothing is drawn headless.
Shader "Custom/Dissolve" { Properties { _DissolveValue ("Dissolve", Range(0,1)) = 1 } SubShader { Pass { } } }
