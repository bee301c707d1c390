; Source of Colorizer.cso (ColorizeEffect): ps_2_0 bytecode assembled by hand, no comment/constant-table block.
; c0 = NewColor (non-premultiplied r,g,b,a), s0 = Input; output is premultiplied as WPF expects.
ps_2_0
dcl t0.xy                ; texture coordinate of the pixel
dcl_2d s0                ; input sampler (the rendered element)
texld r0, t0, s0         ; sample the input
mul r1, c0, r0.w         ; color * sampled alpha
mul r1.xyz, r1, c0.w     ; premultiply rgb by the color's alpha
mov oC0, r1              ; write the pixel
