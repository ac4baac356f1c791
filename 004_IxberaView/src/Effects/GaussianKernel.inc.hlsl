// Blur kernel of the glass effect: the pass-through effects use none.
