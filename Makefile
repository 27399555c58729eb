# Builds the program and the stand-ins of stubs/, runs the tests, and starts the program with the
# stand-ins: the SetupAPI library with its sample device table, and the bootloader on a pty.
STUBS := $(CURDIR)/stubs
# Mono 6.8 on arm64 crashes when it aborts a thread that spins in managed code (the idle worker
# after a failed upgrade) under its default preemptive suspend; hybrid suspend aborts it safely.
STUB_ENV := MONO_THREADS_SUSPEND=hybrid LD_PRELOAD=$(STUBS)/build/libptyioctl.so LD_LIBRARY_PATH=$(STUBS)/build
PORT ?= /tmp/ttyUSBCAN0
BOOTLOADER_OPTIONS ?=

.PHONY: build test run

build:
	mkdir -p stubs/build
	gcc -Wall -O2 -shared -fPIC -o stubs/build/libsetupapi.so stubs/setupapi.c
	gcc -Wall -O2 -shared -fPIC -o stubs/build/libptyioctl.so stubs/ptyioctl.c -ldl
	dotnet build src

test: build
	$(STUB_ENV) xvfb-run -a dotnet test tests

# The settings file is written to the working folder, stubs/build.
run: build
	cd stubs/build && { python3 ../bootloader.py $(PORT) flash.bin $(BOOTLOADER_OPTIONS) & \
	echo "串口号: $(PORT)"; \
	$(STUB_ENV) SETUPAPI_DEVICES=$(STUBS)/devices.txt mono ../../src/bin/Debug/net48/Usb_can.exe; \
	kill $$!; }
